/*
 * Drives the main menu, settings, shops, audio and the signal bus as a player would. Play.Start
 * writes the given "Key=Value" PlayerPrefs and boots the game, Play.Type runs commands such as
 * click, down, up, type, wait and show, and Play.Restart boots again on the same prefs. The
 * asserts read the command output, PlayerPrefs, scene components and the singletons Director,
 * UIManager, AudioManager, AdsManager and Signal. Each Play.Start begins from its own prefs file,
 * and every run fails on any logged "Exception:", so each test also proves that its path throws
 * nothing.
 */
using System;
using Bratenor.Game.Signal;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using Bratenor.Gulp.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void BootShowsTheMenuWithTheSavedSkinModeAndNextSpawnAndPlaysMusic()
        {
            // Start returns the boot output, which is where the ads banner line shows up. The
            // prefs ask for skin 2, game mode 1 and spawn location 2.
            Assert.Contains("Ads: banner shown", Play.Start("PlayerSkinIndex=2", "GameMode=1", "CurrentGameMode=1", "CurrentSpawnLocation=2"));
            var shown = Play.Type("show");

            // The show dump lists the open panels in brackets, then one line per widget giving its
            // kind and current sprite.
            Assert.StartsWith("[MainMenu_Panel]", shown);
            Assert.Contains("Play: button, sprite PlayBattle", shown);
            Assert.Equal("Skin2", Play.Find<SkinnedMeshRenderer>("Body").sharedMaterial.name);
            // With spawn location 2 saved, the player boots at (-40, 0, -40), and the pref reads 0
            // afterwards.
            Assert.Equal(new Vector3(-40, 0, -40), Play.Find<PlayerEntity>("Player").transform.position);
            Assert.Equal(0, Play.Pref("CurrentSpawnLocation"));
            // The active GamePlayInfo is the one at the index saved as CurrentGameMode.
            Assert.Same(Director.Instance.GamePlayInfos[1], Director.Instance.CurrentGamePlayInfo);
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").isPlaying);
        }

        [Fact]
        public void BootShowsNoBannerOnceAdsAreRemoved()
        {
            Assert.DoesNotContain("banner", Play.Start("REMOVEADS=1"));
        }

        [Fact]
        public void TypedNameIsSavedAndAnEmptyOneKeepsTheSavedTitle()
        {
            Play.Start();
            // The type command enters text into the PlayerName field. The text is saved under the
            // key PlayerTitle, not PlayerName, and becomes the player's Title.
            Play.Type("type PlayerName Ada");
            Assert.Equal("Ada", PlayerPrefs.GetString("PlayerTitle"));
            Assert.Equal("Ada", Director.Instance.Player.Title);

            // A type with no text ends the edit on an empty string. Both the saved title and the
            // live Title must stay "Ada".
            Play.Type("type PlayerName");
            Assert.Equal("Ada", PlayerPrefs.GetString("PlayerTitle"));
            Assert.Equal("Ada", Director.Instance.Player.Title);
        }

        [Fact]
        public void ModeButtonOpensTheScrollerOnTheSavedPageAndAModeSetsTheSprites()
        {
            Play.Start("CurrentGameMode=2");
            // The mode scroller opens on page 2, taken from CurrentGameMode=2. While it is open,
            // the Play button is not listed.
            var scroller = Play.Type("click GameMode", "show");
            Assert.Contains("GameModes: page 2", scroller);
            Assert.DoesNotContain("Play: button", scroller);

            // Picking Battle saves mode 1, closes the scroller and switches both the Play and the
            // GameMode sprites to their Battle forms.
            var chosen = Play.Type("click Battle", "show");
            Assert.Equal(1, Play.Pref("CurrentGameMode"));
            Assert.Contains("Play: button, sprite PlayBattle", chosen);
            Assert.Contains("GameMode: button, sprite ModeBattle", chosen);
            Assert.DoesNotContain("GameModes:", chosen);

            // Pressing a button swaps in its Pressed sprite, and releasing it swaps the sprite
            // back. The trailing newline keeps PlayBattlePressed from also matching, and the
            // carriage returns are stripped so the match holds on either kind of line ending.
            Assert.Contains("Play: button, sprite PlayBattlePressed", Play.Type("down Play", "show"));
            Assert.Contains("Play: button, sprite PlayBattle\n", Play.Type("up Play", "show").Replace("\r", ""));
            Assert.Contains("GameMode: button, sprite ModeBattlePressed", Play.Type("down GameMode", "show"));
        }

        [Fact]
        public void MenuShowsStarsAndProgressAndFollowsCoinUpdates()
        {
            Play.Start("TotalScore=123");
            var shown = Play.Type("show");
            // With 123 stars the progress label reads 23/50, and the bar fill is 23 / 50 = 0.46.
            Assert.Contains("Stars: \"123\"", shown);
            Assert.Contains("Progress: \"23/50\"", shown);
            Assert.Contains("StarsBar: picture, fill 0.46", shown);

            // The wait lets the coin shop open. FreeStars then adds 200 (123 becomes 323), and the
            // menu's Stars label follows without a reopen.
            Assert.Contains("Stars: \"323\"", Play.Type("click Coins", "wait 0.2", "click FreeStars", "show"));
        }

        [Fact]
        public void SettingsTogglesShowAndSaveTheChoicesAndMuteTheSources()
        {
            Play.Start("MuteMusic=1");
            var shown = Play.Type("click Settings", "show");
            // MuteMusic=1 shows the Music toggle as off. Effects has no saved value and shows on.
            Assert.Contains("Music: toggle off, sprite ToggleOff", shown);
            Assert.Contains("Effects: toggle on, sprite ToggleOn", shown);

            // Each click flips one toggle. Note that the prefs store the opposite sense for
            // different keys: MuteMusic 0 and MuteEffect 1 mean muted effects, while Vibration 0
            // means vibration off. The Purchase source stands for the muted effects.
            shown = Play.Type("click Music", "click Effects", "click Vibration", "show");
            Assert.Contains("Music: toggle on, sprite ToggleOn", shown);
            Assert.Contains("Effects: toggle off, sprite ToggleOff", shown);
            Assert.Contains("Vibration: toggle off, sprite ToggleOff", shown);
            Assert.False(Play.Find<AudioSource>("BackgroundMusic").mute);
            Assert.True(Play.Find<AudioSource>("Purchase").mute);
            Assert.Equal(0, Play.Pref("MuteMusic"));
            Assert.Equal(1, Play.Pref("MuteEffect"));
            Assert.Equal(0, Play.Pref("Vibration"));

            // Play.Restart sets Store.Paid to false, so the restore request is answered as unpaid.
            Assert.Contains("Store: restore unpaid", Play.Type("click RestorePurchases"));
            Assert.DoesNotContain("[Settings_Panel]", Play.Type("click CloseSettings", "show"));
        }

        [Fact]
        public void SkinShopSelectsUnlocksAndSendsShortBuyersToTheCoinShop()
        {
            Play.Start("TotalScore=400");
            // Skin 3 can be picked without paying. Picking it sets the Body material, saves index
            // 3 and gives the player's progress bar that skin's colour.
            Play.Type("click Skins", "wait 0.2", "click Skin3");
            Assert.Equal("Skin3", Play.Find<SkinnedMeshRenderer>("Body").sharedMaterial.name);
            Assert.Equal(3, Play.Pref("PlayerSkinIndex"));
            Assert.Equal(Director.Instance.SkinShopController.m_PlayerSkins[3].Color, Director.Instance.Player.ProgressBar.color);

            // Buying skin 7 takes 300 of the 400 stars, equips it and plays the Purchase source.
            // Its entry then shows as a plain button with the Selected7 mark and no Buy7.
            var bought = Play.Type("click Buy7", "show");
            Assert.Equal(100, Play.Pref("TotalScore"));
            Assert.Equal("Skin7", Play.Find<SkinnedMeshRenderer>("Body").sharedMaterial.name);
            Assert.True(Play.Find<AudioSource>("Purchase").isPlaying);
            Assert.Contains("Skin7: button\n", bought.Replace("\r", ""));
            Assert.Contains("Selected7", bought);
            Assert.DoesNotContain("Buy7", bought);

            // With 100 stars, skin 8 is out of reach. The shop switches to the stars tab instead,
            // and the score is unchanged.
            var tooFew = Play.Type("click Buy8", "show");
            Assert.Contains("[Panel_Buy_Stars]", tooFew);
            Assert.DoesNotContain("[Panel_Buy_Skins]", tooFew);
            Assert.Equal(100, Play.Pref("TotalScore"));
        }

        [Fact]
        public void SkinShopKeepsLockedSkinsAndSellsAtExactlyThePrice()
        {
            Play.Start("TotalScore=300");
            Play.Type("click Skins", "wait 0.2");
            var shop = Director.Instance.SkinShopController;

            // Clicking the button of a skin that is still locked must not select it, so the saved
            // index stays 0.
            shop.m_SkinButtons[7].onClick.Invoke();
            Assert.Equal(0, Play.Pref("PlayerSkinIndex"));

            // Unlocking at a balance of exactly 300 succeeds and leaves 0, so a balance equal to
            // the price is enough.
            shop.UnlockSkin(7);
            Assert.Equal(ItemStatus.Unlocked, shop.m_PlayerSkins[7].itemStatus);
            Assert.Equal(0, Play.Pref("TotalScore"));

            // After a reboot on the same prefs, skin 7 can be picked, which shows that the unlock
            // was saved.
            Play.Restart();
            Play.Type("click Skins", "wait 0.2", "click Skin7");
            Assert.Equal(7, Play.Pref("PlayerSkinIndex"));
        }

        [Fact]
        public void StarPacksAddNothingUnpaidAndTheirStarsWhenPaid()
        {
            Play.Start();
            // Without Store.Paid, the store logs the product id as unpaid and no stars are added.
            Assert.Contains("Store: com.agl.gulpp.2000stars unpaid", Play.Type("click Coins", "wait 0.2", "click Stars2000"));
            Assert.Equal(0, Play.Pref("TotalScore"));

            // Once Store.Paid is set, the 2000 pack adds 2000. SuperPack adds 10000 (2000 becomes
            // 12000), hides the banner and sets REMOVEADS.
            Store.Paid = true;
            Play.Type("click Stars2000");
            Assert.Equal(2000, Play.Pref("TotalScore"));
            Assert.Contains("Ads: banner hidden", Play.Type("click SuperPack"));
            Assert.Equal(12000, Play.Pref("TotalScore"));
            Assert.True(AdsManager.instance.REMOVEADS);

            // FreeStars adds 200 here too: 12000 becomes 12200.
            Play.Type("click FreeStars");
            Assert.Equal(12200, Play.Pref("TotalScore"));
        }

        [Fact]
        public void ShopTabsSwitchSubPanelsAndSpritesAndExitClosesTheShop()
        {
            Play.Start();
            var skins = Play.Type("click Skins", "wait 0.2", "show");
            Assert.Contains("[Panel_Buy_Skins]", skins);
            Assert.Contains("SkinsTab: button, sprite SkinsPressed", skins);

            var coins = Play.Type("click CoinsTab", "show");
            Assert.Contains("[Panel_Buy_Stars]", coins);
            Assert.DoesNotContain("[Panel_Buy_Skins]", coins);
            Assert.Contains("CoinsTab: button, sprite CoinsPressed", coins);
            Assert.Contains("SkinsTab: button, sprite SkinsNormal", coins);

            Assert.DoesNotContain("Panel_", Play.Type("click CloseShop", "show"));
            // After the shop closes, the main menu must be the only screen UIManager lists as on
            // display.
            Assert.Equal(new[] { UIName.MainMenu_Panel }, UIManager.Instance.UIOnDisplay.ConvertAll(s => s.screenName));
        }

        [Fact]
        public void MusicAndEffectsPlayThroughTheirSourcesAndMutingSurvivesARestart()
        {
            Play.Start("TotalScore=300");
            // Buying skin 7 at 300 stars is used here just to make the Purchase source play.
            Play.Type("click Skins", "wait 0.2", "click Buy7");
            Assert.True(Play.Find<AudioSource>("Purchase").isPlaying);
            Assert.False(Play.Find<AudioSource>("BackgroundMusic").mute);

            Play.Type("click CloseShop", "click Settings", "click Music", "click Effects");
            // The mute choices are read back from PlayerPrefs on reboot. Muted music keeps
            // playing, only silently.
            Play.Restart();
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").mute);
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").isPlaying);
            Assert.True(Play.Find<AudioSource>("Purchase").mute);

            // Pausing and resuming change whether BackgroundMusic is playing, not its mute flag.
            AudioManager.instance.PauseMusic();
            Assert.False(Play.Find<AudioSource>("BackgroundMusic").isPlaying);
            AudioManager.instance.ResumeMusic();
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").isPlaying);
        }

        [Fact]
        public void MuteChoicesStillApplyAfterTheGameSceneIsLoadedAgain()
        {
            Play.Start();
            Play.Type("click Settings", "click Music", "click Effects");
            var audio = AudioManager.instance;

            // Showing the generic loading panel loads the game scene again within 1 s. The same
            // AudioManager object survives, a Director exists, and both mutes still hold.
            UIManager.Instance.ShowUI(UIName.GenericLoading_Panel);
            Play.Type("wait 1");
            Assert.Same(audio, AudioManager.instance);
            Assert.NotNull(Director.Instance);
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").mute);
            Assert.True(Play.Find<AudioSource>("BackgroundMusic").isPlaying);
            Assert.True(Play.Find<AudioSource>("Purchase").mute);
        }

        /// <summary>
        /// An empty ISignal that serves only as the owner handlers are registered and unregistered
        /// under.
        /// </summary>
        class Listener : ISignal
        {
        }

        [Fact]
        public void SignalReachesHandlersWhoseParameterTheArgumentFitsUntilUnregistered()
        {
            Play.Start();
            var listener = new Listener();
            IRespawnable received = null;
            int plain = 0, texts = 0;
            // Three handlers go on one id: one taking IRespawnable, one taking string and one
            // taking no argument.
            Signal.Instance.Register<IRespawnable>(SignalIdentifiers.Player.PlayerDead, listener, r => received = r);
            Signal.Instance.Register<string>(SignalIdentifiers.Player.PlayerDead, listener, s => texts++);
            Signal.Instance.Register(SignalIdentifiers.Player.PlayerDead, listener, () => plain++);

            // An emit with the player as argument reaches only the IRespawnable handler. The
            // string handler's type does not fit, and the handler with no parameter is not called
            // when an argument is given.
            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerDead, Director.Instance.Player);
            Assert.Same(Director.Instance.Player, received);
            Assert.Equal(0, texts);
            Assert.Equal(0, plain);
            // An emit with no argument reaches only the handler with no parameter.
            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerDead);
            Assert.Equal(1, plain);

            // Unregistering by owner drops all three handlers, so the two emits after it change
            // neither value.
            Signal.Instance.Unregister(SignalIdentifiers.Player.PlayerDead, listener);
            received = null;
            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerDead, Director.Instance.Player);
            Signal.Instance.Emit(SignalIdentifiers.Player.PlayerDead);
            Assert.Null(received);
            Assert.Equal(1, plain);
        }
    }
}
