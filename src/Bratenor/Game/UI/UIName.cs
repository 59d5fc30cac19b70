/*
 * Names used for UIScreens. Parts.Screen uses a member's text as its GameObject name, so renaming
 * a member renames that object. NONE is 0, the default value.
 */
namespace Bratenor.Game.UI
{
    /// <summary>
    /// The name of each UIScreen; NONE means no screen.
    /// </summary>
    public enum UIName
    {
        NONE,
        MainMenu_Panel,
        Settings_Panel,
        Shop_Panel,
        Panel_Buy_Skins,
        Panel_Buy_Stars,
        ClassicLoading_Panel,
        BattleLoading_Panel,
        SoloLoading_Panel,
        GenericLoading_Panel,
        InGame_Panel,
        Countdown_Panel,
        InGame_Classic,
        InGame_Battle,
        InGame_SoloRun,
        RemainingTime_Panel,
        Respawn_Panel,
        GameOver_Panel,
        GameOver_Classic,
        GameOver_Battle,
        GameOver_SoloRun
    }
}
