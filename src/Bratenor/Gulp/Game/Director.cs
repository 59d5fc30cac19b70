/*
 * Controls scene-level game flow and is reachable through the static Instance set in Awake. Start
 * shows the main menu and applies the saved skin. It also moves the player and bots to the next
 * spawn location in rotation and selects the saved game mode. LoadGameScene stores the chosen
 * mode, shows the in-game panel, notifies every spawner that play has started, and sets the game
 * camera. OnGameOver runs on either the GameOver or the TimeUp signal. It updates session
 * statistics in PlayerPrefs, logs them, shows the game-over panel, sets CurrentGameState to
 * GameOver and notifies the spawners.
 */
using System.Collections;
using System.Collections.Generic;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using Bratenor.Gulp.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Gulp.Game
{
    public class Director : MonoBehaviour, ISignal
    {
        public GameObject PlayerCanvas;
        public PlayerEntity Player;
        public Transform BotsParent;
        /// <summary>
        /// Read by AgentEntity.OnTriggerStay, which only allows eating while this is GamePlay.
        /// </summary>
        public GameState CurrentGameState;
        public MainMenuViewController MainMenuController;
        public GameOverViewController GameOverController;
        public SkinShopViewController SkinShopController;

        public List<Transform> SpawnLocations;
        public List<BaseSpawner> Spawners;

        public GamePlayInfo CurrentGamePlayInfo = new GamePlayInfo();
        public List<GamePlayInfo> GamePlayInfos;
        public Transform Camera;
        public float Duration;

        // Current Skin
        private Skin m_CurrentSkin;
        public static Director Instance { get; private set; }

        void Awake()
        {
            // Set in Awake so other components can use it from their Start methods onward; a later
            // Director would replace it.
            Instance = this;
            Application.targetFrameRate = 60;
        }

        void Start()
        {
            AdsManager.instance.ShowBanner();
            // The saved skin index defaults to 0 and must be a valid index into m_PlayerSkins.
            UpdatePlayerSkin(SkinShopController.m_PlayerSkins[PlayerPrefs.GetInt("PlayerSkinIndex")]);
            UIManager.Instance.ShowUI(UIName.MainMenu_Panel);
            SetAgentsPositions();
            CurrentGamePlayInfo = GamePlayInfos[PlayerPrefs.GetInt("GameMode", 0)];
            AudioManager.instance.StopMusic();            
            AudioManager.instance.PlayMusic(MusicName.BackgroundMusic);
        }

        private void OnEnable()
        {
            // Initialize here is paired with UnInitialize in OnDisable for each spawner.
            foreach (var spawner in Spawners)
                spawner.Initialize();

            Bratenor.Game.Signal.Signal.Instance.Register(SignalIdentifiers.GamePlay.GameOver, this, OnGameOver);
            Bratenor.Game.Signal.Signal.Instance.Register(SignalIdentifiers.Player.TimeUp, this, OnGameOver);
            Bratenor.Game.Signal.Signal.Instance.Register(SignalIdentifiers.GamePlay.BoostScale, this, OnBoostPlayer);
        }
        private void OnDisable()
        {
            foreach (var spawner in Spawners)
                spawner.UnInitialize();
            // The Signal singleton may already be destroyed during shutdown, so unregistering is
            // skipped.
            if (Bratenor.Game.Signal.Signal.Instance == null)
                return;

            Bratenor.Game.Signal.Signal.Instance.Unregister(SignalIdentifiers.GamePlay.GameOver, this);
            Bratenor.Game.Signal.Signal.Instance.Unregister(SignalIdentifiers.Player.TimeUp, this);
            Bratenor.Game.Signal.Signal.Instance.Unregister(SignalIdentifiers.GamePlay.BoostScale, this);
        }

        void Update()
        {
        }

        public enum GameState
        {
            MainMenu,
            GamePlay,
            GameOver
        }

        private void OnGameOver()
        {
            // SessionCount is incremented first, so the average below divides by at least 1.
            PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount", 0) + 1);

            // PlayerSize accumulates the player's Level across sessions. The logged average uses
            // integer division; for example, a total of 17 over 3 sessions logs 5.
            int totalPlayerScore = PlayerPrefs.GetInt("PlayerSize", 0) + Player.Level;

            AmplitudeManager.instance.LogEvent("kills per game", "Kill Count", Player.KillCount);
            AmplitudeManager.instance.LogEvent("deaths per game", "Death Count", Player.DeathCount);
            AmplitudeManager.instance.LogEvent("Average Size per Game", "Average Size", totalPlayerScore / PlayerPrefs.GetInt("SessionCount", 0));

            PlayerPrefs.SetInt("PlayerSize", totalPlayerScore);
            UIManager.Instance.ShowUI(UIName.GameOver_Panel);
            PlayerCanvas.SetActive(false);
            CurrentGameState = GameState.GameOver;

            foreach (var spawner in Spawners)
                spawner.GameOver();
        }

        private void SetAgentsPositions()
        {
            int index = PlayerPrefs.GetInt("CurrentSpawnLocation", 0);
            // Advances to the next spawn location and wraps around. With 4 locations, a saved 3
            // becomes 0; a fresh save of 0 starts at index 1.
            index = index == SpawnLocations.Count - 1 ? 0 : index + 1;
            Player.transform.position = SpawnLocations[index].position;
            // The bots' parent is moved to the same spawn location as the player.
            BotsParent.transform.position = SpawnLocations[index].position;
            PlayerPrefs.SetInt("CurrentSpawnLocation", index);

            Player.SetZoomedOutPosition();
        }

        private IEnumerator MoveCamera()
        {
            float elapsedTime = 0;
            var initialPos = Camera.position;
            // Moves the camera 30 units forward along z. The move completes after about one
            // second, because elapsedTime counts seconds.
            var finalPos = new Vector3(initialPos.x, initialPos.y, initialPos.z + 30);

            while (elapsedTime < 1)
            {
                elapsedTime += Time.deltaTime;
                Camera.position = Vector3.Lerp(initialPos, finalPos, elapsedTime);
                yield return null;
            }
        }

        public int GetTotalBountyOfLevel()
        {
            var bounty = 0;
            // FindObjectsOfType returns only active objects, so buildings that have already been
            // eaten and deactivated add nothing to the sum.
            var buildings = FindObjectsOfType<BuildingEntity>();
            foreach (var building in buildings)
            {
                bounty += building.Bounty;
            }
            return bounty;
        }

        public void LoadGameScene(int gameMode)
        {
            PlayerPrefs.SetInt("GameMode", gameMode);
            // gameMode must be a valid index into GamePlayInfos.
            CurrentGamePlayInfo = GamePlayInfos[gameMode];
            UIManager.Instance.ShowUI(UIName.InGame_Panel);
            foreach (var spawner in Spawners)
                spawner.GameStarted();

            Player.SetGameCameraPosition();
            AudioManager.instance.StopMusic();
            AudioManager.instance.PlayMusic(MusicName.GameplayMusic);
        }

        public void UpdatePlayerSkin(Skin skin)
        {
            var renderers = Player.GetComponentsInChildren<SkinnedMeshRenderer>();

            Player.BotColor = skin.Color;
            Player.ProgressBar.color = skin.Color;

            // Every skinned renderer under the player gets the skin's material, while the colour
            // goes to the player and its progress bar.
            foreach (var renderer in renderers)
                renderer.material = skin.SkinMaterial;

            m_CurrentSkin = skin;
        }

        public void OnBoostPlayer()
        {
            Debug.Log("Local Scale Increased.");
            // Adds 2 to each scale axis and sets Level to 2 directly. This does not go through
            // LevelUp, so speed, bounty and score thresholds are unchanged.
            Player.transform.localScale = new Vector3(Player.transform.localScale.x + 2, Player.transform.localScale.y + 2, Player.transform.localScale.z + 2);
            Player.Level = 2;
            // Deducts 200 from the saved TotalScore.
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") - 200);
        }
    }
}
