/*
 * Plays whole rounds through Play and checks the game rules: eating, levels, respawns, bots,
 * civilians, traffic, the crown and each mode's ending and rewards. Round goes from the menu
 * through loading and the countdown into play; the tests use mode 0 for Classic, 1 for Battle and
 * 2 for the solo run. Touch places one entity next to another, Eat makes the player eat something
 * and walks it away, and ComesBack times a respawn. Game time passes only through "wait" commands,
 * so every timing below is measured in game seconds from the point where the wait starts.
 */
using System.Globalization;
using System.Linq;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RoundTests
    {
        /// <summary>
        /// Read fresh on each use, because Director.Instance is a different object once the scene
        /// reloads.
        /// </summary>
        static PlayerEntity Player
        {
            get { return Director.Instance.Player; }
        }

        /// <summary>
        /// From the menu through loading and the countdown into play, in mode 0, 1 or 2.
        /// </summary>
        static void Round(int mode, params string[] prefs)
        {
            // The mode goes after the other prefs. The 15 s wait covers loading, which is still on
            // the menu at 6.5 s and starts play by 9.5 s, and the countdown, which ends within 5 s
            // more.
            Play.Start(prefs.Concat(new[] { "CurrentGameMode=" + mode }).ToArray());
            Play.Type("click Play", "wait 15");
            Assert.Equal(Director.GameState.GamePlay, Director.Instance.CurrentGameState);
        }

        static void Touch(Component eater, Component food)
        {
            // One unit behind on z is close enough for the two to meet during the next 0.1 s wait.
            eater.transform.position = food.transform.position + new Vector3(0, 0, -1);
        }

        /// <summary>
        /// The player eats the entity and walks off, so that it does not eat it again on its
        /// return.
        /// </summary>
        static string Eat(GameEntityBase food)
        {
            Touch(Player, food);
            var output = Play.Type("wait 0.1");
            Assert.True(food.IsDead);
            // Sends the player to a far corner so it does not eat the food again when it respawns
            // in place.
            Player.transform.position = new Vector3(-95, 0, 95);
            return output;
        }

        /// <summary>
        /// The eaten entity is still dead after the first wait and back, alive and active, by
        /// the second.
        /// </summary>
        static void ComesBack(GameEntityBase entity, float stillDead, float back)
        {
            // The invariant culture keeps the wait argument written as "29.8" whatever the
            // machine's locale.
            Play.Type("wait " + stillDead.ToString(CultureInfo.InvariantCulture));
            Assert.True(entity.IsDead);
            Play.Type("wait " + (back - stillDead).ToString(CultureInfo.InvariantCulture));
            Assert.False(entity.IsDead);
            Assert.True(entity.gameObject.activeSelf);
        }

        static T[] Bots<T>() where T : Component
        {
            // Bot1 to Bot4 are looked up by name. Play.Find prefers active objects when names
            // repeat.
            return Enumerable.Range(1, 4).Select(i => Play.Find<T>("Bot" + i)).ToArray();
        }

        [Fact]
        public void LoadingCountsItsTimeThenStartsTheRoundWithTheSavedTitle()
        {
            Play.Start("PlayerTitle=Ada");
            // With no stars saved, Boost is disabled on the loading screen. At 6.5 s the game is
            // still in the menu state, and the in-game panel is shown within 3 s more.
            Assert.Contains("Boost: button (disabled)", Play.Type("click Play", "show"));
            Play.Type("wait 6.5");
            Assert.Equal(Director.GameState.MainMenu, Director.Instance.CurrentGameState);
            Assert.Contains("ShowUI : InGame_Panel", Play.Type("wait 3"));
            Assert.Equal("Ada", Player.Title);
        }

        [Fact]
        public void BoostGrowsThePlayerForTwoHundredStars()
        {
            Play.Start("TotalScore=250");
            // With 250 stars Boost is enabled. It costs 200 (leaving 50), raises the player to
            // level 2 at scale 6 and disables itself.
            Assert.Contains("Boost: button\n", Play.Type("click Play", "show").Replace("\r", ""));
            Assert.Contains("Boost: button (disabled)", Play.Type("click Boost", "show"));
            Assert.Equal(2, Player.Level);
            Assert.Equal(Vector3.one * 6, Player.transform.localScale);
            Assert.Equal(50, Play.Pref("TotalScore"));
        }

        [Fact]
        public void ALoadingScreenShownAgainOffersBoostOnceMore()
        {
            Play.Start("TotalScore=450");
            Play.Type("click Play", "click Boost");
            // Showing the menu and then the loading panel again re-enables Boost. Of 450 stars,
            // the two boosts leave 50.
            UIManager.Instance.ShowUI(UIName.MainMenu_Panel);
            UIManager.Instance.ShowUI(UIName.ClassicLoading_Panel);
            Assert.Contains("Boost: button\n", Play.Type("show").Replace("\r", ""));
            Play.Type("click Boost");
            Assert.Equal(50, Play.Pref("TotalScore"));
        }

        [Fact]
        public void CountdownGrowsNamedBotsAndOpensTheModeHud()
        {
            Play.Start();
            // After 10 s the countdown is on screen. All four bots are active and carry four
            // different names, none of them their object names.
            var countdown = Play.Type("click Play", "wait 10", "show");
            Assert.Contains("[Countdown_Panel]", countdown);
            Assert.All(Bots<AIAgentEntity>(), bot => Assert.True(bot.gameObject.activeSelf));
            Assert.Equal(4, Bots<AIAgentEntity>().Select(b => b.Title).Distinct().Count());
            Assert.DoesNotContain(Bots<AIAgentEntity>(), b => b.Title.StartsWith("Bot"));

            // By 5 s later the Classic HUD has replaced the countdown, and every bot has grown to
            // scale 4.
            var hud = Play.Type("wait 5", "show");
            Assert.Contains("[InGame_Classic]", hud);
            Assert.DoesNotContain("[Countdown_Panel]", hud);
            Assert.All(Bots<AIAgentEntity>(), bot => Assert.Equal(Vector3.one * 4, bot.transform.localScale));
        }

        [Fact]
        public void JoystickMovesThePlayerInsideTheCityWithTheCameraFollowing()
        {
            Round(2);
            var start = Player.transform.position;
            // A drag of -300 in x moves the player toward +x by more than 9 units in 1 s, with z
            // unchanged to one decimal.
            Play.Type("drag -300 0", "wait 1");
            Assert.True(Player.transform.position.x > start.x + 9);
            Assert.Equal(start.z, Player.transform.position.z, 1);

            // Ten more seconds of the same drag stop at x = 100.5, the edge of the city, and the
            // camera's x stays level with the player's.
            Play.Type("wait 10");
            Assert.True(Player.transform.position.x <= 100.5f);
            Assert.Equal(Player.transform.position.x, Player.Camera.transform.position.x, 0);

            // Releasing the joystick stops the player, so 1 s later its position is exactly the
            // same.
            Play.Type("drag 0 -300", "wait 0.5", "up Joystick");
            var stopped = Player.transform.position;
            Play.Type("wait 1");
            Assert.Equal(stopped, Player.transform.position);
        }

        [Fact]
        public void EatingALowerLevelEntityScoresFillsTheBarAndLevelsUp()
        {
            Round(2);
            var camera = Player.Camera.transform;
            // Building1 is worth 2 points. It gives a bar fill of 0.2 and an active floating label
            // reading "+2".
            Touch(Player, Play.Find<BuildingEntity>("Building1"));
            Play.Type("wait 0.1");
            Assert.True(Play.Find<BuildingEntity>("Building1").IsDead);
            Assert.Equal(2, Player.Score);
            Assert.Equal(0.2f, Player.ProgressBar.fillAmount, 3);
            Assert.Contains(Engine.SceneObjects(), o => o.activeSelf && o.name == "EatingLabel(Clone)" && o.GetComponent<Text>().text == "+2");

            Touch(Player, Play.Find<BuildingEntity>("Building2"));
            Play.Type("wait 0.1");
            var height = camera.position.y;
            // Building3 takes the score to 6, which brings level 2 with scale 6, speed 10.6 and
            // bounty 10. It also empties the bar, vibrates and spawns a Level Up label.
            Touch(Player, Play.Find<BuildingEntity>("Building3"));
            var levelUp = Play.Type("wait 0.1");
            Assert.Equal(6, Player.Score);
            Assert.Equal(2, Player.Level);
            Assert.Equal(Vector3.one * 6, Player.transform.localScale);
            Assert.Equal(10.6f, Player.Speed, 3);
            Assert.Equal(10, Player.Bounty);
            Assert.Equal(0, Player.ProgressBar.fillAmount);
            Assert.Contains("Handheld: vibrate", levelUp);
            Assert.Contains(Engine.SceneObjects(), o => o.name == "LevelUpLabel(Clone)" && o.GetComponent<Text>().text == "Level Up");

            // Within 4 s the camera rises by more than 2 units. The eaten Building3 is left
            // inactive at zero scale.
            Play.Type("wait 4");
            Assert.True(camera.position.y > height + 2);
            Assert.False(Play.Object("Building3").activeSelf);
            Assert.Equal(Vector3.zero, Play.Object("Building3").transform.localScale);
        }

        [Fact]
        public void EatingABotShowsTheKillAndCountsIt()
        {
            // Vibration=0 keeps the level-up vibration out of the output.
            Round(0, "Vibration=0");
            // Level 2 is enough to eat Bot1. The kill counter is shown with two digits, and the
            // label names the bot's title.
            Player.Level = 2;
            var bot = Play.Find<AIAgentEntity>("Bot1");
            Touch(Player, bot);
            var output = Play.Type("wait 0.1", "show");
            Assert.True(bot.IsDead);
            Assert.Equal(1, Player.KillCount);
            Assert.Contains("ClassicKills: \"Kills : 01\"", output);
            Assert.DoesNotContain("vibrate", output);
            Assert.Contains(Engine.SceneObjects(), o => o.name == "KillLabel(Clone)" && o.GetComponent<Text>().text == "You Killed " + bot.Title);
        }
    
        [Fact]
        public void BotsWanderChaseFoodFleeBiggerAgentsAndTuneTheirSensor()
        {
            Round(0);
            var bot = Play.Find<AIAgentEntity>("Bot1");
            var sensor = bot.GetComponentInChildren<SphereCollider>();
            // The bot's sensor radius lies within one of two separate ranges, 4 to 6 or 8 to 12.
            Assert.True(sensor.radius >= 4 && sensor.radius <= 6 || sensor.radius >= 8 && sensor.radius <= 12);
            var start = bot.transform.position;
            Play.Type("wait 1");
            Assert.NotEqual(start, bot.transform.position);

            var food = Play.Find<BuildingEntity>("Building1");
            var score = bot.Score;
            // A bot placed 7 units from Building1 goes for it and eats it within 2 s, gaining at
            // least the building's 2 points.
            bot.transform.position = food.transform.position + new Vector3(0, 0, -7);
            Play.Type("wait 2");
            Assert.True(food.IsDead);
            Assert.True(bot.Score >= score + 2);

            // At level 5, the player 6 units away makes the bot move off, opening the gap by more
            // than 2 units in 0.5 s.
            Player.Level = 5;
            Player.transform.position = bot.transform.position + new Vector3(0, 0, -6);
            var distance = Vector3.Distance(Player.transform.position, bot.transform.position);
            Play.Type("wait 0.5");
            Assert.True(Vector3.Distance(Player.transform.position, bot.transform.position) > distance + 2);
        }

        [Fact]
        public void CiviliansWalkInTheirAreaRunFromBiggerOnesAndComeBack()
        {
            Round(0);
            var spawner = Play.Object("Civilians").transform;
            // The six civilians start within 20 units on x and 15 units on z of their spawner, and
            // they walk.
            Assert.Equal(6, spawner.childCount);
            var civilian = spawner.GetChild(0).GetComponent<CivilianEntity>();
            foreach (Transform each in Enumerable.Range(0, 6).Select(spawner.GetChild))
            {
                Assert.InRange(each.position.x, spawner.position.x - 20, spawner.position.x + 20);
                Assert.InRange(each.position.z, spawner.position.z - 15, spawner.position.z + 15);
            }
            Assert.Contains("state Walk", civilian.GetComponent<Animator>().ToString());

            // A bigger agent 5 units away switches a civilian from Walk to Run within 0.1 s.
            Player.transform.position = civilian.transform.position + new Vector3(0, 0, -5);
            Play.Type("wait 0.1");
            Assert.Contains("state Run", civilian.GetComponent<Animator>().ToString());

            Eat(civilian);
            // An eaten civilian is still dead at 29.8 s, is back by 59.8 s and comes back under
            // the same spawner.
            ComesBack(civilian, 29.8f, 59.8f);
            Assert.Same(spawner, civilian.transform.parent);
        }

        [Fact]
        public void VehiclesComeFourSecondsApartFollowThePathAndReturnTwelveSecondsAfterEaten()
        {
            // Traffic runs on the menu too. It starts with one car, has two at 4 s and three at 12
            // s, and the cars move along x.
            Play.Start("CurrentGameMode=2");
            var traffic = Play.Object("Traffic").transform;
            Assert.Equal(1, traffic.childCount);
            Play.Type("wait 4");
            Assert.Equal(2, traffic.childCount);
            Play.Type("wait 8");
            Assert.Equal(3, traffic.childCount);
            var car = traffic.GetChild(0).GetComponent<VehicleEntity>();
            var x = car.transform.position.x;
            Play.Type("wait 0.5");
            Assert.NotEqual(x, car.transform.position.x);

            Play.Type("click Play", "wait 15");
            // An eaten car is still dead at 11.8 s, is back by 12.1 s and returns under Traffic.
            Eat(car);
            ComesBack(car, 11.8f, 12.1f);
            Assert.Same(traffic, car.transform.parent);
        }

        [Fact]
        public void AVehicleEatenWhileTheOthersAreStillComingAlsoReturns()
        {
            Play.Start();
            var car = Play.Object("Traffic").transform.GetChild(0).GetComponent<VehicleEntity>();
            // The car is eaten right after boot, while the other cars have not come yet. It must
            // still return on the same 12 s timing.
            car.OnEaten(Player);
            ComesBack(car, 11.8f, 12.1f);
        }

        [Fact]
        public void AVehicleOnAPathThatDoesNotLoopDrivesItAgainFromTheStart()
        {
            Play.Start();
            // With looping off, after 61 s the car is found at x = -60 with z between 50 and 59,
            // which the test name calls the start of the path.
            Play.Find<WayPointPath>("Road").loop = false;
            var car = Play.Object("Traffic").transform.GetChild(0);
            Play.Type("wait 61");
            Assert.Equal(-60, car.position.x, 1);
            Assert.InRange(car.position.z, 50, 59);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void EatenBuildingsComeBackInModesThatRespawnThem(int mode, bool back)
        {
            Round(mode);
            // Level 4 is enough to eat Building12. In mode 0 it is back in its old place between
            // 29.8 s and 59.8 s; in mode 1 it stays dead and inactive.
            Player.Level = 4;
            var building = Play.Find<BuildingEntity>("Building12");
            var place = building.transform.position;
            Eat(building);
            Play.Type("wait 29.8");
            Assert.True(building.IsDead);
            Play.Type("wait 30");
            Assert.Equal(back, !building.IsDead);
            Assert.Equal(back, building.gameObject.activeSelf);
            if (back)
                Assert.Equal(place, building.transform.position);
        }

        [Fact]
        public void NavigatorsFollowEachAgentAndHideWhileItIsDeadAndAtGameOver()
        {
            Round(0);
            var bot = Play.Find<AIAgentEntity>("Bot1");
            // Each agent's pointer is named after its title. The pointers canvas holds five of
            // them.
            var navigator = Play.Object(bot.Title + "_Navigator");
            Assert.Equal(5, Play.Object("PointersCanvas").transform.childCount);
            Assert.True(navigator.GetComponent<Image>().enabled);

            Player.Level = 2;
            // The bot's pointer hides while it is dead. It shows again, with its name text, 7 s
            // after the eating.
            Eat(bot);
            Assert.False(navigator.GetComponent<Image>().enabled);
            Play.Type("wait 7");
            Assert.True(navigator.GetComponent<Image>().enabled);
            Assert.True(navigator.GetComponent<BotNavigator>().BotName.enabled);

            // The 120 s wait runs to the end of the round, and the pointers canvas is turned off
            // at game over.
            Play.Type("wait 120");
            Assert.False(Play.Object("PointersCanvas").activeSelf);
        }

        [Fact]
        public void TheLeaderWithAScoreWearsTheOnlyCrown()
        {
            Round(0);
            var bots = Bots<AIAgentEntity>();
            // The crown follows the leader within 1.1 s. Checking for exactly one active crown
            // proves that the former leader's crown is taken off.
            bots[1].Score = 100;
            Play.Type("wait 1.1");
            Assert.True(bots[1].Crown.activeSelf);
            Assert.Single(FindCrowns());

            Player.Score = 200;
            Play.Type("wait 1.1");
            Assert.True(Player.Crown.activeSelf);
            Assert.Single(FindCrowns());
        }

        /// <summary>
        /// Looks up every active object named Crown in the scene.
        /// </summary>
        static GameObject[] FindCrowns()
        {
            return Engine.SceneObjects().Where(o => o.name == "Crown" && o.activeSelf).ToArray();
        }
    
        [Fact]
        public void ClassicRanksTheAgentsWarnsAtSixtyThirtyAndTenSecondsAndEndsAtTimeUp()
        {
            Round(0);
            // With all scores at 0, the player is shown as fifth in the fourth row. With 100
            // points the player moves to row 1, and row 4 disappears.
            Assert.Contains("ClassicRank4: \"5 - 0 exp Player\"", Play.Type("wait 1", "show"));
            Player.Score = 100;
            var leading = Play.Type("wait 1", "show");
            Assert.Contains("ClassicRank1: \"1 - 100 exp Player\"", leading);
            Assert.DoesNotContain("ClassicRank4", leading);
            Assert.Contains("ClassicTimer: \"00:0", leading);

            // The remaining-time panel shows 60s, then 30s and 10s as time runs on, and the
            // game-over panel comes 10 s after the last of them.
            Assert.Contains("ShowUI : RemainingTime_Panel", Play.Type("wait 59"));
            Assert.Equal("60s", Play.Find<Text>("RemainingTime").text);
            Play.Type("wait 30");
            Assert.Equal("30s", Play.Find<Text>("RemainingTime").text);
            Play.Type("wait 20");
            Assert.Equal("10s", Play.Find<Text>("RemainingTime").text);
            Assert.Contains("ShowUI : GameOver_Panel", Play.Type("wait 10"));
        }

        [Fact]
        public void ClassicBringsBackAnEatenPlayerAndBotAfterSevenSeconds()
        {
            Round(0);
            var bot = Play.Find<AIAgentEntity>("Bot1");
            // A level 3 bot eats the player and is then moved away. The respawn panel names the
            // bot and counts down from 8.
            bot.Level = 3;
            Touch(bot, Player);
            var eaten = Play.Type("wait 0.1", "show");
            bot.transform.position = new Vector3(95, 0, -95);
            Assert.True(Player.IsDead);
            Assert.Contains("[Respawn_Panel]", eaten);
            Assert.Contains("EatenBy: \"" + bot.Title + " got you!\"", eaten);
            Assert.Contains("RespawnTime: \"8\"", eaten);

            // The player is still dead at 6.8 s and is back by 7.4 s, with its collider enabled
            // again.
            Play.Type("wait 6.8");
            Assert.True(Player.IsDead);
            Assert.DoesNotContain("[Respawn_Panel]", Play.Type("wait 0.6", "show"));
            Assert.False(Player.IsDead);
            Assert.True(Player.Collider.enabled);

            Player.Level = 5;
            Eat(bot);
            // An eaten bot comes back between 6.8 s and 7.1 s.
            ComesBack(bot, 6.8f, 7.1f);
        }

        [Fact]
        public void BattleEndsAsEatenWithThePlayersRank()
        {
            Round(1);
            var bot = Play.Find<AIAgentEntity>("Bot1");
            bot.Level = 3;
            // In Battle, being eaten ends the round at once. The player ranks 5th of five and
            // earns 10 stars, which are saved.
            Touch(bot, Player);
            var over = Play.Type("wait 0.2", "show");
            Assert.Contains("[GameOver_Battle]", over);
            Assert.Contains("BattleTitle: \"EATEN!\"", over);
            Assert.Contains("Rank: \"5th\"", over);
            Assert.Contains("Reward: \"10\"", over);
            Assert.Contains("EatenByAgent: \"" + bot.Title + " has got you!\"", over);
            Assert.Equal(10, Play.Pref("TotalScore"));
        }

        [Fact]
        public void BattleCountsPlayersLeftAndIsWonThirtySecondsAfterOneBotIsLeft()
        {
            Round(1);
            var bots = Bots<AIAgentEntity>();
            foreach (var bot in bots)
                bot.Level = 1;
            // The fourth bot is frozen in a far corner so the player cannot meet it and the round
            // keeps going.
            bots[3].Speed = 0;
            bots[3].transform.position = new Vector3(95, 0, -95);
            Player.Level = 5;
            Eat(bots[0]);
            var board = Play.Type("wait 1", "show");
            // With one bot eaten, four players are left, and the player leads the board by level.
            Assert.Contains("PlayersLeft: \"Players : 4\"", board);
            Assert.Contains("BattleRank1: \"1 - " + Player.Level + " Level Player\"", board);

            Eat(bots[1]);
            Eat(bots[2]);
            // Once only one bot is left, the round is still on at 29.5 s and won by 30.1 s. First
            // place pays 50.
            Play.Type("wait 29.5");
            Assert.Equal(Director.GameState.GamePlay, Director.Instance.CurrentGameState);
            var over = Play.Type("wait 0.6", "show");
            Assert.Contains("BattleTitle: \"VICTORY!\"", over);
            Assert.Contains("Rank: \"1st\"", over);
            Assert.Contains("Reward: \"50\"", over);
        }

        [Fact]
        public void BattleLostToTheLastBotStaysLostWhenItsThirtySecondsRunOut()
        {
            Round(1);
            var bots = Bots<AIAgentEntity>();
            Player.Level = 5;
            Eat(bots[0]);
            Eat(bots[1]);
            Eat(bots[2]);
            // The player is then eaten by the last bot and ranks 2nd. The 31 s that follow must
            // neither turn the loss into a win nor pay more stars.
            Player.Level = 1;
            bots[3].Level = 3;
            Touch(bots[3], Player);
            Assert.Contains("Rank: \"2nd\"", Play.Type("wait 0.2", "show"));
            var score = Play.Pref("TotalScore");
            var over = Play.Type("wait 31", "show");
            Assert.Contains("BattleTitle: \"EATEN!\"", over);
            Assert.Equal(score, Play.Pref("TotalScore"));
        }

        [Fact]
        public void BattleIsWonThreeSecondsAfterTheLastBotIsEaten()
        {
            Round(1);
            Player.Level = 5;
            foreach (var bot in Bots<AIAgentEntity>())
                Eat(bot);
            // With every bot eaten, the round is still on at 2.7 s and shows victory at 3 s.
            Play.Type("wait 2.7");
            Assert.Equal(Director.GameState.GamePlay, Director.Instance.CurrentGameState);
            Assert.Contains("BattleTitle: \"VICTORY!\"", Play.Type("wait 0.3", "show"));
        }

        [Fact]
        public void SoloRunSendsTheBotsAwayAndShowsTheShareEatenAndTheBest()
        {
            // HighScore is saved as a string with two decimals and shown as the best share.
            Round(2, "HighScore=12.50");
            Assert.All(Bots<AIAgentEntity>(), bot => Assert.False(bot.gameObject.activeSelf));
            Eat(Play.Find<BuildingEntity>("Building1"));
            var hud = Play.Type("show");
            Assert.Contains("HighScore: \"Best: 12.50 %\"", hud);
            // In the solo run the bar shows the share eaten: 2 points of 52 is about 0.038, shown
            // as 0.04.
            Assert.Contains("SoloBar: picture, fill 0.04", hud);
            Assert.Contains("[GameOver_SoloRun]", Play.Type("wait 120", "show"));
        }

        [Fact]
        public void GameOverCountsTheSessionRewardsThePlaceAndContinuesToAFreshScene()
        {
            // After a Classic round won with 1000 points, the session count goes from 1 to 2,
            // PlayerSize from 3 to 4, and the 40 reward takes the stars from 10 to 50.
            Round(0, "SessionCount=1", "TotalScore=10", "PlayerSize=3");
            Player.Score = 1000;
            var over = Play.Type("wait 120", "show");
            Assert.Contains("Amplitude: kills per game {Kill Count: 0}", over);
            Assert.Contains("Amplitude: Average Size per Game {Average Size: 2}", over);
            Assert.Contains("Name1: \"  Player\"", over);
            Assert.Contains("Reward1: \"40\"", over);
            Assert.Equal(2, Play.Pref("SessionCount"));
            Assert.Equal(4, Play.Pref("PlayerSize"));
            Assert.Equal(50, Play.Pref("TotalScore"));
            Assert.Contains("Ads: rewarded video played to its end", over + Play.Type("wait 1"));

            // Doubling the reward shows 80 and adds another 40, so 50 becomes 90.
            Assert.Contains("Reward1: \"80\"", Play.Type("click DoubleReward", "show"));
            Assert.Equal(90, Play.Pref("TotalScore"));

            var director = Director.Instance;
            // Continue reloads the scene, which gives a new Director that starts in the menu
            // state.
            var reloaded = Play.Type("click Continue", "wait 1", "show");
            Assert.Contains("[MainMenu_Panel]", reloaded);
            Assert.DoesNotContain("[GameOver_Panel]", reloaded);
            Assert.NotSame(director, Director.Instance);
            Assert.Equal(Director.GameState.MainMenu, Director.Instance.CurrentGameState);
        }

        [Theory]
        [InlineData(52, 7, 100)]
        [InlineData(50, 6, 90)]
        [InlineData(26, 2, 10)]
        [InlineData(12, 0, 0)]
        public void SoloRunStarsAndRewardFollowTheShareEaten(int score, int stars, int reward)
        {
            // The share is score × 100 / 52. So 52 gives 100 % (7 stars, 100 reward), 50 gives
            // 96.15 % (6, 90), 26 gives 50 % (2, 10) and 12 gives 23.08 % (0, 0). The share is
            // saved as HighScore with two decimals.
            Round(2);
            Player.Score = score;
            Play.Type("wait 125");
            var gameOver = Director.Instance.GameOverController;
            Assert.Equal(stars, gameOver.Stars.Count(s => s.color.Equals(gameOver.Pink)));
            Assert.Equal(reward, Play.Pref("TotalScore"));
            Assert.Equal((score * 100f / 52).ToString("F2"), PlayerPrefs.GetString("HighScore"));
        }

        [Fact]
        public void LevelsNeedFiveFifteenAndThirtyFivePointsAndRiseOneAtATime()
        {
            Round(2);
            // Without a progress bar, levels must still rise. Building1's 2 points take 14 to 16,
            // which passes both 5 and 15 yet gives only level 2.
            Player.ProgressBar = null;
            Player.Score = 14;
            Eat(Play.Find<BuildingEntity>("Building1"));
            Assert.Equal(2, Player.Level);
            // The next eat gives level 3 at scale 8, and the one after that stays at 3. From 34
            // points, one more building passes 35 and gives level 4.
            Eat(Play.Find<BuildingEntity>("Building2"));
            Assert.Equal(3, Player.Level);
            Assert.Equal(Vector3.one * 8, Player.transform.localScale);
            Eat(Play.Find<BuildingEntity>("Building3"));
            Assert.Equal(3, Player.Level);
            Player.Score = 34;
            Eat(Play.Find<BuildingEntity>("Building4"));
            Assert.Equal(4, Player.Level);
        }

        [Fact]
        public void OnlyALowerLevelIsEatenAndOnlyDuringPlay()
        {
            // On the menu, touching a building eats nothing. In play, two agents of equal level 1
            // do not eat each other either.
            Play.Start();
            var building = Play.Find<BuildingEntity>("Building1");
            Touch(Player, building);
            Play.Type("wait 0.5");
            Assert.False(building.IsDead);

            Play.Type("click Play", "wait 15");
            var bot = Play.Find<AIAgentEntity>("Bot1");
            bot.Level = 1;
            Player.Level = 1;
            Touch(Player, bot);
            Play.Type("wait 0.1");
            Assert.False(bot.IsDead);
            Assert.False(Player.IsDead);
        }
    }
}
