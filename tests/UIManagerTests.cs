/*
 * Drives the UIManager singleton after Play.Start(). Dialogs stack on the main menu in the
 * UIOnDisplay list, and Back closes only the topmost one. Showing InGame_Panel replaces the main
 * menu instead of stacking, and hiding every shown screen empties the list. A second test checks
 * that PopulateList skips screen components on prefab assets.
 */
using Bratenor.Game.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UIManagerTests
    {
        [Fact]
        public void DialogsStackOverAFullScreenAndBackClosesOnlyTheTopDialog()
        {
            Play.Start();
            var ui = UIManager.Instance;

            ui.ShowUI(UIName.Settings_Panel);
            ui.ShowUI(UIName.Shop_Panel);
            Assert.Equal(new[] { UIName.MainMenu_Panel, UIName.Settings_Panel, UIName.Shop_Panel }, ui.UIOnDisplay.ConvertAll(s => s.screenName));

            ui.Back();
            Assert.False(ui.GetScreen(UIName.Shop_Panel).gameObject.activeSelf);
            Assert.True(ui.GetScreen(UIName.Settings_Panel).gameObject.activeSelf);

            ui.HideUI(UIName.Settings_Panel);
            ui.Back();
            Assert.Equal(new[] { UIName.MainMenu_Panel }, ui.UIOnDisplay.ConvertAll(s => s.screenName));
            Assert.True(ui.GetScreen(UIName.MainMenu_Panel).gameObject.activeSelf);

            // Showing the in-game screen hides the main menu and leaves InGame_Panel alone in the
            // list.
            ui.ShowUI(UIName.InGame_Panel);
            Assert.False(ui.GetScreen(UIName.MainMenu_Panel).gameObject.activeSelf);
            Assert.Equal(new[] { UIName.InGame_Panel }, ui.UIOnDisplay.ConvertAll(s => s.screenName));

            ui.ShowUI(UIName.Countdown_Panel);
            ui.HideUI(UIName.InGame_Panel);
            ui.HideUI(UIName.Countdown_Panel);
            Assert.Empty(ui.UIOnDisplay);
        }

        [Fact]
        public void ScreenPrefabsAreLeftOutOfTheScreenList()
        {
            Play.Start();
            var ui = UIManager.Instance;
            var prefab = Engine.Asset(new GameObject("MainMenuPrefab", typeof(UIScreen))).GetComponent<UIScreen>();
            prefab.screenName = UIName.MainMenu_Panel;
            // Clearing the list and resetting ListPopulated makes PopulateList rebuild from
            // scratch, so a prefab with the same screen name could be picked up. GetScreen must
            // still return the scene object.
            ui.AllScreens.Clear();
            ui.ListPopulated = false;
            ui.PopulateList();
            Assert.DoesNotContain(prefab, ui.AllScreens);
            Assert.Equal("MainMenu_Panel", ui.GetScreen(UIName.MainMenu_Panel).name);
        }
    }
}
