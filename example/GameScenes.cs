/*
 * Builds the game's two scenes by creating objects through the Parts helpers and filling their
 * inspector fields. Register gives Engine an asset factory and one builder per scene index. The
 * loader scene holds a single loading screen. BuildGame lays out the managers, city, player and
 * bots, eatable buildings, and the civilian and traffic spawners, then every UI screen, collecting
 * each into one list that UIManager receives. BuildGame, Agent and BuildMainMenu read s_Assets,
 * which only the delegate given to Engine.Build assigns, so that delegate must have run before
 * scene 1 is built.
 */
using System.Collections.Generic;
using System.Linq;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using Bratenor.Gulp.Input;
using Bratenor.Gulp.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Example.Parts;

namespace Example
{
    /// <summary>
    /// The game's scenes as the editor saved them: 0 the loader, 1 the game. They only make
    /// objects and fill their inspector fields; the scripts do the rest.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// Null until the Engine.Build delegate assigns it. After that, BuildGame, Agent and
        /// BuildMainMenu read it.
        /// </summary>
        static Assets s_Assets;

        public static void Register()
        {
            Engine.Build(() => s_Assets = new Assets());
            Engine.AddScene(0, BuildLoader);
            Engine.AddScene(1, BuildGame);
        }

        /// <summary>
        /// Made once per run, as assets are: a skin unlocked stays unlocked until the game quits.
        /// </summary>
        class Assets
        {
            /// <summary>
            /// The sprites come in normal and pressed pairs per mode: indices 0 and 1 for classic,
            /// 2 and 3 for battle, 4 and 5 for solo.
            /// </summary>
            public readonly Sprite[] PlaySprites = Sprites("PlayClassic", "PlayClassicPressed", "PlayBattle", "PlayBattlePressed", "PlaySolo", "PlaySoloPressed");
            public readonly Sprite[] ModeSprites = Sprites("ModeClassic", "ModeClassicPressed", "ModeBattle", "ModeBattlePressed", "ModeSolo", "ModeSoloPressed");
            /// <summary>
            /// BuildGame reads these by index: 0 to 3 for the shop tabs, 4 and 5 for toggle on and
            /// off, and 6 for the skin selection mark.
            /// </summary>
            public readonly Sprite[] ShopSprites = Sprites("SkinsNormal", "SkinsPressed", "CoinsNormal", "CoinsPressed", "ToggleOn", "ToggleOff", "Selected");
            public readonly List<Skin> Skins = new List<Skin>();
            /// <summary>
            /// BuildGame takes the clips by index: 0 and 1 become looping music and 2 the purchase
            /// effect, so the order here matters.
            /// </summary>
            public readonly AudioClip[] Clips =
            {
                new AudioClip { name = "BackgroundMusic", length = 95 },
                new AudioClip { name = "GameplayMusic", length = 110 },
                new AudioClip { name = "Purchase", length = 1 }
            };
            /// <summary>
            /// Field initialisers run before the constructor body, so Plain is already set when the
            /// civilian and the car below use it.
            /// </summary>
            public readonly Material Transparent = Material("Transparent");
            public readonly Material Plain = Material("Plain");
            public readonly GameObject EatingLabel = Label<LevelLabel>("EatingLabel");
            public readonly GameObject LevelUpLabel = Label<Bratenor.Game.UI.LevelUpLabel>("LevelUpLabel");
            public readonly GameObject KillLabel = Label<Bratenor.Game.UI.LevelUpLabel>("KillLabel");
            public readonly CivilianEntity Civilian;
            public readonly VehicleEntity Car;
            public readonly BotNavigator Navigator;

            public Assets()
            {
                // Nine skins, one per colour. Skin0's colour equals the player's colour in
                // BuildGame.
                var colors = new[] { new Color(1, 0.8f, 0), new Color(0.2f, 0.6f, 1), new Color(0.4f, 0.9f, 0.3f), new Color(0.9f, 0.3f, 0.8f), new Color(1, 0.5f, 0.2f), new Color(0.6f, 0.4f, 1), new Color(0.3f, 0.9f, 0.9f), new Color(1, 0.2f, 0.2f), new Color(0.1f, 0.1f, 0.1f) };
                for (int i = 0; i < colors.Length; i++)
                {
                    var skin = ScriptableObject.CreateInstance<Skin>();
                    skin.name = "Skin" + i;
                    skin.Color = colors[i];
                    skin.SkinMaterial = Material("Skin" + i);
                    skin.SkinSprite = Sprite("Skin" + i);
                    // Only indices 7 and 8 start locked, each priced at 300 * (i - 6), so Skin7
                    // costs 300 and Skin8 600. The rest are free. The skin shop in BuildGame uses
                    // the same boundary of 6 for interactable buttons and buy buttons.
                    skin.itemStatus = i > 6 ? ItemStatus.Locked : ItemStatus.Unlocked;
                    skin.Price = i > 6 ? 300 * (i - 6) : 0;
                    Skins.Add(skin);
                }

                Civilian = Engine.Asset(Make("Civilian", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(Animator), typeof(CivilianEntity)).GetComponent<CivilianEntity>());
                Civilian.GetComponent<BoxCollider>().isTrigger = true;
                Civilian.GetComponent<MeshRenderer>().sharedMaterial = Plain;
                // A civilian is worth 1 and a car 3. Buildings in BuildGame are worth 2 to 12, and
                // Agent starts every agent at 5.
                Civilian.Bounty = 1;

                Car = Engine.Asset(Make("Car", null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(VehicleEntity)).GetComponent<VehicleEntity>());
                Car.transform.localScale = new Vector3(2, 1.5f, 4);
                Car.GetComponent<BoxCollider>().isTrigger = true;
                Car.GetComponent<MeshRenderer>().sharedMaterial = Plain;
                Car.Bounty = 3;
                Car.Speed = 6;

                Navigator = Engine.Asset(Ui("Navigator", null, typeof(Image), typeof(BotNavigator)).GetComponent<BotNavigator>());
                // Parts is named here because this class's own Label<T> hides the statically
                // imported Parts.Label.
                Navigator.BotName = Parts.Label("Name", Navigator.transform);
                Navigator.BorderOffset = new Vector2(60, 60);
                Navigator.Offset = new Vector3(0, 5, 0);
                Navigator.Speed = 5000;
                Navigator.Rotation_Speed = 10;
            }

            static Sprite[] Sprites(params string[] names)
            {
                return names.Select(Sprite).ToArray();
            }

            /// <summary>
            /// Makes a UI object with a Text and a T component and hands it to Engine.Asset. The
            /// player's floating labels are built this way.
            /// </summary>
            static GameObject Label<T>(string name) where T : Component
            {
                return Engine.Asset(Ui(name, null, typeof(Text), typeof(T)));
            }
        }

        /// <summary>
        /// Scene 0 holds only the generic loading screen on its own canvas, with its bar and text.
        /// </summary>
        static void BuildLoader()
        {
            var canvas = Canvas("LoadingCanvas");
            var loading = Ui("Loading", canvas.transform, typeof(LoadingViewController)).GetComponent<LoadingViewController>();
            loading.screenName = UIName.GenericLoading_Panel;
            loading.LoadingBar = Picture("LoadingBar", loading.transform);
            loading.LoadingText = Parts.Label("LoadingText", loading.transform);
        }

        static void BuildGame()
        {
            var assets = s_Assets;

            // Each sound gets its own AudioSource, created as a child of the audio manager and
            // named after its title.
            var audio = Add<AudioManager>("AudioManager", null);
            audio.allMusic.Add(Sound(audio, "BackgroundMusic", assets.Clips[0], true));
            audio.allMusic.Add(Sound(audio, "GameplayMusic", assets.Clips[1], true));
            audio.allEffects.Add(Sound(audio, "Purchase", assets.Clips[2], false));
            Make("AdsManager", null, typeof(AdsManager));
            Make("IAPManager", null, typeof(IAPManager), typeof(IAPReceiver));
            Make("AmplitudeManager", null, typeof(AmplitudeManager));

            // The city and the camera.
            var camera = Add<Camera>("Main Camera", null);
            // The city's box collider, 200 by 20 by 200, is given to the player and to every bot
            // as their bounds.
            var city = Add<BoxCollider>("City", null);
            city.size = new Vector3(200, 20, 200);
            // Three spawn points named SpawnLocation1 to SpawnLocation3, which the Director
            // receives at the end.
            var spawnLocations = new[] { new Vector3(-40, 0, -40), new Vector3(40, 0, -40), new Vector3(0, 0, 40) }
                .Select((position, i) => Make("SpawnLocation" + (i + 1), null, position).transform).ToList();

            // Canvases: the player's joystick and bar, floating labels, the bots' pointers.
            var playerCanvas = Canvas("PlayerCanvas");
            var joystick = Ui("Joystick", playerCanvas.transform, typeof(VirtualJoystick)).GetComponent<VirtualJoystick>();
            joystick.Canvas = playerCanvas;
            joystick.SurfaceRect = (RectTransform)joystick.transform;
            var playerBar = Picture("PlayerBar", playerCanvas.transform);
            // The player canvas starts hidden. The Director receives it as PlayerCanvas.
            playerCanvas.gameObject.SetActive(false);
            var labelCanvas = Canvas("LabelCanvas");
            var pointersCanvas = Canvas("PointersCanvas");

            // The player and the bots, which appear when a round starts.
            var player = Agent<PlayerEntity>("Player", null, Vector3.zero, new Color(1, 0.8f, 0), playerBar);
            // The player's progress bar lives on the player canvas, while each bot gets its own
            // Bar child in Agent. The player moves at 10, the bots at 8.
            player.Speed = 10;
            player.cityBounds = city;
            player.EatingLabel = assets.EatingLabel;
            player.LevelUpLabel = assets.LevelUpLabel;
            player.KillLabel = assets.KillLabel;
            player.LabelCanvas = labelCanvas.transform;
            player.Joystick = joystick;
            player.Camera = camera;
            player.TransparentMaterial = assets.Transparent;

            var botsParent = Make("Bots", null).transform;
            var botColors = new[] { new Color(0.2f, 0.6f, 1), new Color(0.4f, 0.9f, 0.3f), new Color(0.9f, 0.3f, 0.8f), new Color(1, 0.2f, 0.2f) };
            var bots = new List<AgentEntity>();
            for (int i = 0; i < botColors.Length; i++)
            {
                // Rotating (0, 0, 14) about y puts the four bots on a ring of radius 14, 90
                // degrees apart, starting from 45 degrees. Bot1 comes out at about (9.9, 0, 9.9)
                // and Bot2 at about (9.9, 0, -9.9).
                var offset = Quaternion.Euler(0, 90 * i + 45, 0) * new Vector3(0, 0, 14);
                var bot = Agent<AIAgentEntity>("Bot" + (i + 1), botsParent, offset, botColors[i], null);
                bot.Speed = 8;
                bot.CityBounds = city;
                // Two alertness settings whose OccurancePercentage values add up to 100.
                bot.AlertnessInfoList = new List<SensorSettings>
                {
                    new SensorSettings { OccurancePercentage = 70, DurationMin = 2, DurationMax = 4, RadiusMin = 4, RadiusMax = 6 },
                    new SensorSettings { OccurancePercentage = 30, DurationMin = 1, DurationMax = 2, RadiusMin = 8, RadiusMax = 12 }
                };
                var sensor = Make("Sensor", bot.transform, typeof(SensorDetectEntity));
                sensor.transform.localScale = Vector3.one * 0.5f;
                sensor.GetComponent<SphereCollider>().isTrigger = true;
                sensor.GetComponent<SphereCollider>().radius = 3;
                bot.gameObject.SetActive(false);
                bots.Add(bot);
            }

            var controller = Add<GameController>("GameController", null);
            // Bots come first and the player last. InGame's AgentsColor is built from this list in
            // the same order, so this assignment must come before BuildInGame.
            controller.Agents = bots.Concat(new[] { player }).ToList();

            // What there is to eat: buildings, civilians and traffic.
            var agentController = Add<AgentController>("AgentController", null);
            var buildings = Add<BuildingController>("Buildings", null);
            // Twelve buildings: six of level 0, three of level 1, two of level 2 and one of level
            // 3. Each level must stay between 0 and 3, because it indexes bounties.
            int[] levels = { 0, 0, 0, 0, 0, 0, 1, 1, 1, 2, 2, 3 };
            int[] bounties = { 2, 4, 8, 12 };
            for (int i = 0; i < levels.Length; i++)
            {
                var level = levels[i];
                // Two rows of six along x, from -75 to 75 in steps of 30. The first six sit at z
                // -15 and the rest at z 15, so Building7 is at (-75, 0, 15).
                var building = Make("Building" + (i + 1), buildings.transform, new Vector3(-75 + 30 * (i % 6), 0, i < 6 ? -15 : 15), typeof(BoxCollider), typeof(MeshRenderer), typeof(BuildingEntity));
                // Size grows with level: level 0 is 4 by 6 by 4, and level 3 is 10 by 18 by 10.
                building.transform.localScale = new Vector3(4 + 2 * level, 6 + 4 * level, 4 + 2 * level);
                building.GetComponent<BoxCollider>().isTrigger = true;
                building.GetComponent<MeshRenderer>().sharedMaterial = assets.Plain;
                building.GetComponent<BuildingEntity>().Level = level;
                building.GetComponent<BuildingEntity>().Bounty = bounties[level];
            }

            // The spawner's own transform at (20, 0, 60) serves as its centre. It is set to a 40
            // by 30 area with a cap of 6 walking civilians.
            var civilians = Make("Civilians", null, new Vector3(20, 0, 60), typeof(CivilianSpawner)).GetComponent<CivilianSpawner>();
            civilians.Center = civilians.transform;
            civilians.Width = 40;
            civilians.Length = 30;
            civilians.CivilianPrefabs = new List<CivilianEntity> { assets.Civilian };
            civilians.CivilianType = CivilianSpawner.SpawnerType.Walking;
            civilians.PopulationCap = 6;

            var road = Add<WayPointPath>("Road", null);
            road.loop = true;
            foreach (var corner in new[] { new Vector3(-60, 0, -60), new Vector3(60, 0, -60), new Vector3(60, 0, 60), new Vector3(-60, 0, 60) })
                Make("Node", road.transform, corner);
            // This is called after the four Node children exist, and the traffic spawner reads
            // pathNodes[0] only after it, so the order must stay.
            road.LoadPathNodes();
            var traffic = Add<VehicleSpawner>("Traffic", null);
            traffic.VehiclePrefabs = new List<VehicleEntity> { assets.Car };
            traffic.SpawnPoint = road.pathNodes[0];
            traffic.Path = road;
            // Up to 3 cars, spawned at the first corner of the looping square road, whose corners
            // sit at plus and minus 60.
            traffic.PopulationCap = 3;

            var navigators = Add<NavigatorSpawner>("NavigatorSpawner", null);
            navigators.NavigatorPrefab = assets.Navigator;
            navigators.PointersCanvas = pointersCanvas;

            // The screens.
            var canvas = Canvas("Canvas");
            var screens = new List<UIScreen>();
            var mainMenu = BuildMainMenu(canvas.transform, screens);
            var settings = Screen<SettingsViewController>(UIName.Settings_Panel, UIScreen.UIType.DIALOG, canvas.transform);
            // The lambda reads settings.MusicToggle when the toggle is clicked, not when the
            // lambda is built, so it sees the toggle that this line assigns. The other three
            // toggles follow the same pattern.
            settings.MusicToggle = Parts.Toggle("Music", settings.transform, assets.ShopSprites[4], () => { settings.OnMusicToggled(); settings.OnToggleValueChange(settings.MusicToggle); });
            settings.SFXToggle = Parts.Toggle("Effects", settings.transform, assets.ShopSprites[4], () => { settings.OnSFXToggled(); settings.OnToggleValueChange(settings.SFXToggle); });
            settings.VibrationToggle = Parts.Toggle("Vibration", settings.transform, assets.ShopSprites[4], () => { settings.OnVibrationToggled(); settings.OnToggleValueChange(settings.VibrationToggle); });
            settings.GraphicsToggle = Parts.Toggle("Graphics", settings.transform, assets.ShopSprites[4], () => { settings.OnGraphicsToggled(); settings.OnToggleValueChange(settings.GraphicsToggle); });
            settings.RpButton = Parts.Button("RestorePurchases", settings.transform, settings.OnRestorePurchaseClicked);
            Parts.Button("CloseSettings", settings.transform, settings.OnExitButtonClicked);
            settings.ToggleOn = assets.ShopSprites[4];
            settings.ToggleOff = assets.ShopSprites[5];
            screens.Add(settings);

            var shop = Screen<ShopViewController>(UIName.Shop_Panel, UIScreen.UIType.DIALOG, canvas.transform);
            // The tab and close buttons are made here without a click handler.
            shop.SkinsBtn = Parts.Button("SkinsTab", shop.transform);
            shop.CoinsBtn = Parts.Button("CoinsTab", shop.transform);
            shop.ExitBtn = Parts.Button("CloseShop", shop.transform);
            shop.SkinsNormal = assets.ShopSprites[0];
            shop.SkinsPressed = assets.ShopSprites[1];
            shop.CoinsNormal = assets.ShopSprites[2];
            shop.CoinsPressed = assets.ShopSprites[3];
            screens.Add(shop);

            var skinShop = Screen<SkinShopViewController>(UIName.Panel_Buy_Skins, UIScreen.UIType.DIALOG, canvas.transform);
            skinShop.m_PlayerSkins = assets.Skins;
            skinShop.m_SkinButtons = new List<Button>();
            skinShop.BuyButtons = new List<Button>();
            skinShop.m_SkinImages = new List<Image>();
            // Each list gets one entry per skin, so the indices line up with m_PlayerSkins. Skins
            // 0 to 6 get an interactable button and a null buy slot. Skins 7 and 8 get a disabled
            // button with a Buy child.
            for (int i = 0; i < assets.Skins.Count; i++)
            {
                var button = Parts.Button("Skin" + i, skinShop.transform);
                button.interactable = i <= 6;
                var image = Picture("SkinImage" + i, button.transform);
                // The selection mark sits under the skin image and starts hidden.
                Picture("Selected" + i, image.transform, assets.ShopSprites[6]).gameObject.SetActive(false);
                skinShop.m_SkinButtons.Add(button);
                skinShop.m_SkinImages.Add(image);
                skinShop.BuyButtons.Add(i > 6 ? Parts.Button("Buy" + i, button.transform) : null);
            }
            screens.Add(skinShop);

            var coinShop = Screen<CoinShopViewController>(UIName.Panel_Buy_Stars, UIScreen.UIType.DIALOG, canvas.transform);
            // The fields are named here by string, so the compiler does not check those names.
            Set(coinShop, "m_SuperPack", Parts.Button("SuperPack", coinShop.transform));
            Set(coinShop, "m_2000Stars", Parts.Button("Stars2000", coinShop.transform));
            Set(coinShop, "m_10000Stars", Parts.Button("Stars10000", coinShop.transform));
            Set(coinShop, "m_22000Stars", Parts.Button("Stars22000", coinShop.transform));
            Set(coinShop, "m_48000Stars", Parts.Button("Stars48000", coinShop.transform));
            Set(coinShop, "m_video", Parts.Button("FreeStars", coinShop.transform));
            screens.Add(coinShop);

            // The three mode loading screens reuse the child names LoadingFill, LoadingText and
            // Boost. Commands that look objects up by name therefore reach whichever one is active
            // first.
            foreach (var name in new[] { UIName.ClassicLoading_Panel, UIName.BattleLoading_Panel, UIName.SoloLoading_Panel })
            {
                var loading = Screen<LoadingScreenController>(name, UIScreen.UIType.FULL_SCREEN, canvas.transform);
                loading.LoadingImageFill = Picture("LoadingFill", loading.transform);
                loading.LoadingText = Parts.Label("LoadingText", loading.transform);
                loading.Boost = Parts.Button("Boost", loading.transform);
                screens.Add(loading);
            }
            // Scene 1 gets its own generic loading screen, built the same way as the loader
            // scene's.
            var genericLoading = Screen<LoadingViewController>(UIName.GenericLoading_Panel, UIScreen.UIType.FULL_SCREEN, canvas.transform);
            genericLoading.LoadingBar = Picture("LoadingBar", genericLoading.transform);
            genericLoading.LoadingText = Parts.Label("LoadingText", genericLoading.transform);
            screens.Add(genericLoading);

            var inGame = BuildInGame(canvas.transform, screens, controller);
            var gameOver = BuildGameOver(canvas.transform, screens);

            var uiManager = Add<UIManager>("UIManager", null);
            // AllScreens receives the same list object that every builder above filled.
            uiManager.AllScreens = screens;

            var director = Add<Director>("Director", null);
            director.PlayerCanvas = playerCanvas.gameObject;
            director.Player = player;
            director.BotsParent = botsParent;
            director.MainMenuController = mainMenu;
            director.GameOverController = gameOver;
            director.SkinShopController = skinShop;
            director.SpawnLocations = spawnLocations;
            director.Spawners = new List<BaseSpawner> { agentController, buildings, civilians, traffic };
            // Three setups that differ only in their flags. The first is timer-dependent and
            // respawns both agents and buildings. The second has no timer and no respawns. The
            // third is timer-dependent but does not spawn agents at first.
            director.GamePlayInfos = new List<GamePlayInfo>
            {
                new GamePlayInfo { TimerDependent = true, RespawnAgents = true, RespawnBuidlings = true, SpawnAgentsAtFirst = true },
                new GamePlayInfo { TimerDependent = false, RespawnAgents = false, RespawnBuidlings = false, SpawnAgentsAtFirst = true },
                new GamePlayInfo { TimerDependent = true, RespawnAgents = false, RespawnBuidlings = false, SpawnAgentsAtFirst = false }
            };
            director.Camera = camera.transform;
            director.Duration = 120;
        }

        static AudioClipData Sound(AudioManager audio, string title, AudioClip clip, bool loop)
        {
            var source = Add<AudioSource>(title, audio.transform);
            source.loop = loop;
            // loop is set on both the AudioSource and the returned record.
            return new AudioClipData { title = title, clip = clip, source = source, volume = 1, pitch = 1, loop = loop };
        }

        /// <summary>
        /// Builds an agent of type T with a rigidbody, a trigger box collider, an animator and a
        /// body. When bar is given it becomes the progress bar; otherwise a Bar picture is made
        /// under the agent.
        /// </summary>
        static T Agent<T>(string name, Transform parent, Vector3 position, Color color, Image bar) where T : AgentEntity
        {
            var agent = Make(name, parent, position, typeof(Rigidbody), typeof(BoxCollider), typeof(Animator), typeof(T)).GetComponent<T>();
            // Every agent starts at scale 4, level 1, bounty 5 and an empty progress bar.
            agent.transform.localScale = Vector3.one * 4;
            agent.GetComponent<BoxCollider>().isTrigger = true;
            var animator = agent.GetComponent<Animator>();
            animator.SetBool("canAbsorb", true);
            animator.AddState("Idle", 0, null);
            animator.AddState("Absorb", 0.5f, "Idle", ScriptableObject.CreateInstance<StateBehaviour>());
            // This reads s_Assets, so Agent must run only once the assets exist.
            Make("Body", agent.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().sharedMaterial = s_Assets.Plain;
            agent.Title = name;
            agent.BotColor = color;
            agent.Level = 1;
            agent.Bounty = 5;
            agent.ProgressBar = bar ?? Picture("Bar", agent.transform);
            agent.ProgressBar.fillAmount = 0;
            // The left and right snap points sit at x -0.4 and 0.4, the middle one lower at y 0.3.
            // The crown sits above at y 1 and starts hidden.
            agent.LeftSnapPosition = Make("LeftSnap", agent.transform, new Vector3(-0.4f, 0.5f, 0.3f)).transform;
            agent.RightSnapPosition = Make("RightSnap", agent.transform, new Vector3(0.4f, 0.5f, 0.3f)).transform;
            agent.SnapPosition = Make("Snap", agent.transform, new Vector3(0, 0.3f, 0)).transform;
            agent.Crown = Make("Crown", agent.transform, new Vector3(0, 1, 0));
            agent.Crown.SetActive(false);
            return agent;
        }

        static MainMenuViewController BuildMainMenu(Transform canvas, List<UIScreen> screens)
        {
            var menu = Screen<MainMenuViewController>(UIName.MainMenu_Panel, UIScreen.UIType.FULL_SCREEN, canvas);
            // The name field gets a Placeholder label as its child. When editing ends, the menu's
            // OnPlayerNameChanged runs, which the type command also triggers through onEndEdit.
            menu.PlayerName = Ui("PlayerName", menu.transform, typeof(InputField)).GetComponent<InputField>();
            Parts.Label("Placeholder", menu.PlayerName.transform);
            menu.PlayerName.onEndEdit.AddListener(text => menu.OnPlayerNameChanged());
            menu.StarsText = Parts.Label("Stars", menu.transform);
            menu.BarFillAmount = Picture("StarsBar", menu.transform);
            menu.LevelText = Parts.Label("Progress", menu.transform);
            menu.Play = Parts.Button("Play", menu.transform);
            // Besides being buttons, Play and GameMode also get press and release callbacks
            // through a PressHandler.
            Press(menu.Play.gameObject, menu.PlayDown, menu.PlayUp);
            menu.GameMode = Parts.Button("GameMode", menu.transform);
            Press(menu.GameMode.gameObject, menu.GameModeDown, menu.GameModeUp);
            menu.PlayButtonSprites = s_Assets.PlaySprites;
            menu.GameModeSprites = s_Assets.ModeSprites;
            Parts.Button("Settings", menu.transform, menu.OnSettingsClicked);
            // The shop opens with 1 for skins and 2 for coins.
            Parts.Button("Skins", menu.transform, () => menu.OnShopClicked(1));
            Parts.Button("Coins", menu.transform, () => menu.OnShopClicked(2));

            // The mode scroller holds Classic, Battle and SoloRun, which report 0, 1 and 2, and it
            // starts hidden. Its ScrollSnap is also stored in scrollSnap, which the page command
            // drives.
            menu.GameModesScroller = Ui("GameModes", menu.transform, typeof(ScrollSnap), typeof(ScrollScale));
            menu.scrollSnap = menu.GameModesScroller.GetComponent<ScrollSnap>();
            Parts.Button("Classic", menu.GameModesScroller.transform, () => menu.GameModeClicked(0));
            Parts.Button("Battle", menu.GameModesScroller.transform, () => menu.GameModeClicked(1));
            Parts.Button("SoloRun", menu.GameModesScroller.transform, () => menu.GameModeClicked(2));
            menu.GameModesScroller.SetActive(false);
            screens.Add(menu);
            return menu;
        }

        static void Press(GameObject target, UnityEngine.Events.UnityAction down, UnityEngine.Events.UnityAction up)
        {
            var handler = target.AddComponent<PressHandler>();
            handler.Down.AddListener(down);
            handler.Up.AddListener(up);
        }

        static InGameViewController BuildInGame(Transform canvas, List<UIScreen> screens, GameController controller)
        {
            // The in-game display is split into a full-screen controller plus dialog screens for
            // the countdown, each mode, the remaining time and respawn. All of them are added to
            // screens together at the end.
            var inGame = Screen<InGameViewController>(UIName.InGame_Panel, UIScreen.UIType.FULL_SCREEN, canvas);
            inGame.Controller = controller;
            // Takes one colour per agent, in controller.Agents order, so Agents must already be
            // assigned. The player's colour comes last.
            inGame.AgentsColor = controller.Agents.Select(a => a.BotColor).ToList();

            var countdown = Screen<UIScreen>(UIName.Countdown_Panel, UIScreen.UIType.DIALOG, canvas);
            inGame.CountdownText = Parts.Label("Countdown", countdown.transform);
            inGame.CountdownBar = Picture("CountdownBar", countdown.transform);
            inGame.GoImage = Picture("Go", countdown.transform, Sprite("Go"));
            inGame.GoImage.gameObject.SetActive(false);

            var classic = Screen<UIScreen>(UIName.InGame_Classic, UIScreen.UIType.DIALOG, canvas);
            inGame.ClassicTimerText = Parts.Label("ClassicTimer", classic.transform);
            inGame.ClassicKillCountText = Parts.Label("ClassicKills", classic.transform);
            inGame.ClassicRankings = Rows("ClassicRank", classic.transform);

            var battle = Screen<UIScreen>(UIName.InGame_Battle, UIScreen.UIType.DIALOG, canvas);
            inGame.BattleKillCountText = Parts.Label("BattleKills", battle.transform);
            inGame.RemainingPlayersText = Parts.Label("PlayersLeft", battle.transform);
            inGame.BattleRankings = Rows("BattleRank", battle.transform);

            var solo = Screen<UIScreen>(UIName.InGame_SoloRun, UIScreen.UIType.DIALOG, canvas);
            inGame.SoloRunTimerText = Parts.Label("SoloTimer", solo.transform);
            inGame.SoloRunPercentageText = Parts.Label("SoloPercentage", solo.transform);
            inGame.HighScoreText = Parts.Label("HighScore", solo.transform);
            inGame.SoloRunBarFG = Picture("SoloBar", solo.transform);

            var remaining = Screen<UIScreen>(UIName.RemainingTime_Panel, UIScreen.UIType.DIALOG, canvas);
            inGame.RemainingTimeText = Parts.Label("RemainingTime", remaining.transform);

            var respawn = Screen<RespawnViewController>(UIName.Respawn_Panel, UIScreen.UIType.DIALOG, canvas);
            respawn.LoadingBar = Picture("RespawnBar", respawn.transform);
            respawn.LoadingTime = Parts.Label("RespawnTime", respawn.transform);
            respawn.AgentName = Parts.Label("EatenBy", respawn.transform);

            screens.AddRange(new UIScreen[] { inGame, countdown, classic, battle, solo, remaining, respawn });
            return inGame;
        }

        /// <summary>
        /// Four ranking rows, each text in a row of its own; the last is the player's.
        /// </summary>
        static List<Text> Rows(string name, Transform parent)
        {
            // For "ClassicRank", this makes rows ClassicRankRow1 to ClassicRankRow4, each holding
            // a text named ClassicRank1 to ClassicRank4.
            return Enumerable.Range(1, 4).Select(i => Parts.Label(name + i, Ui(name + "Row" + i, parent).transform)).ToList();
        }

        static GameOverViewController BuildGameOver(Transform canvas, List<UIScreen> screens)
        {
            var gameOver = Screen<GameOverViewController>(UIName.GameOver_Panel, UIScreen.UIType.FULL_SCREEN, canvas);
            gameOver.HomeButton = Parts.Button("Continue", gameOver.transform);
            gameOver.VideoAdButton = Parts.Button("DoubleReward", gameOver.transform);
            gameOver.Pink = new Color(1, 0.4f, 0.7f);

            var classic = Screen<UIScreen>(UIName.GameOver_Classic, UIScreen.UIType.DIALOG, canvas);
            gameOver.ClassicPanels = new List<GameObject>();
            gameOver.ClassicPlayerNames = new List<Text>();
            gameOver.ClassicPlayerScores = new List<Text>();
            gameOver.ClassicPlayerRewards = new List<Text>();
            gameOver.ClassicPlayerPositions = new List<Text>();
            gameOver.ClassicPlayerStars = new List<Image>();
            // Five classic result rows, each hidden, with a fixed position number from 1 to 5 and
            // empty name, score and reward texts.
            for (int i = 1; i <= 5; i++)
            {
                var row = Ui("Result" + i, classic.transform);
                Picture("Back" + i, row.transform);
                Picture("Frame" + i, row.transform);
                gameOver.ClassicPlayerPositions.Add(Parts.Label("Position" + i, row.transform, i.ToString()));
                gameOver.ClassicPlayerNames.Add(Parts.Label("Name" + i, row.transform));
                gameOver.ClassicPlayerScores.Add(Parts.Label("Score" + i, row.transform));
                gameOver.ClassicPlayerRewards.Add(Parts.Label("Reward" + i, row.transform));
                gameOver.ClassicPlayerStars.Add(Picture("RewardStar" + i, row.transform));
                row.SetActive(false);
                gameOver.ClassicPanels.Add(row);
            }
            // Three trophy pictures using the sprites Trophy1 to Trophy3, all hidden.
            gameOver.TrophyImages = Enumerable.Range(1, 3).Select(i => Picture("Trophy" + i, classic.transform, Sprite("Trophy" + i))).ToArray();
            foreach (var trophy in gameOver.TrophyImages)
                trophy.gameObject.SetActive(false);

            var battle = Screen<UIScreen>(UIName.GameOver_Battle, UIScreen.UIType.DIALOG, canvas);
            gameOver.BattleTitle = Parts.Label("BattleTitle", battle.transform);
            gameOver.PlayerRanking = Parts.Label("Rank", battle.transform);
            gameOver.PlayerReward = Parts.Label("Reward", battle.transform);
            gameOver.EatenByAgent = Parts.Label("EatenByAgent", battle.transform);

            var solo = Screen<UIScreen>(UIName.GameOver_SoloRun, UIScreen.UIType.DIALOG, canvas);
            gameOver.PercentageValue = Parts.Label("Percentage", solo.transform);
            gameOver.PercentageBarFG = Picture("PercentageBar", solo.transform);
            gameOver.PercentageBase = (RectTransform)Ui("PercentageBase", solo.transform).transform;
            // Seven star pictures, plus seven labels reading 10, 20 and so on up to 70.
            gameOver.Stars = Enumerable.Range(1, 7).Select(i => Picture("Star" + i, solo.transform, Sprite("Star"))).ToList();
            gameOver.Stars_text = Enumerable.Range(1, 7).Select(i => Parts.Label("StarText" + i, solo.transform, (i * 10).ToString())).ToList();

            screens.AddRange(new UIScreen[] { gameOver, classic, battle, solo });
            return gameOver;
        }
    }
}
