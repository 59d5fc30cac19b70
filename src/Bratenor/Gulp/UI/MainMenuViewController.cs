/*
 * Main menu screen driven by PlayerPrefs keys. The stored title fills the name field, and
 * TotalScore feeds both the stars text and a progress bar counting toward each block of 50.
 * CurrentGameMode (0, 1 or 2) chooses the button sprites and the loading panel. Sprite arrays are
 * indexed 2 × mode for the normal look and 2 × mode + 1 for the pressed look. Click listeners and
 * the coin signal are added in OnEnable and removed in OnDisable, so re-enabling the menu does not
 * stack duplicates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Bratenor.Game.Signal;
using Bratenor.Game.Core;

namespace Bratenor.Gulp.UI
{
    public class MainMenuViewController : UIScreen,ISignal
    {
        #region @ References
        
        public InputField PlayerName;
        public Image BarFillAmount;
        public Text StarsText;
        public Text LevelText;
        public GameObject GameModesScroller;
        public ScrollSnap scrollSnap;
        public Button Play, GameMode;
        public Sprite[] GameModeSprites;
        public Sprite[] PlayButtonSprites;
        #endregion
		
		private void Awake()
        {
            // PlayerPrefs returns an empty string for a missing key, so a first run stores and
            // shows the default title.
            if (PlayerPrefs.GetString("PlayerTitle") == string.Empty)
            {
                PlayerPrefs.SetString("PlayerTitle", "Player");
                // Writes through the text component on the input field's first child, not through
                // InputField.text.
                PlayerName.transform.GetChild(0).GetComponent<Text>().text = "Player";
            }
            else
            {
				PlayerName.transform.GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetString("PlayerTitle");
            }
			
			StarsText.text = PlayerPrefs.GetInt("TotalScore").ToString();
        }
        private void OnEnable()
        {
            Singleton<Signal>.Instance
                .Register(SignalIdentifiers.GamePlay.CoinUpdated, this, OnUpdateStars);
			
			// Only the remainder toward the next 50 is shown; a TotalScore of 123 gives 23, so the
			// fill is 0.46 and the label reads "23/50".
			BarFillAmount.fillAmount = (PlayerPrefs.GetInt("TotalScore") % 50) / 50f;
			LevelText.text = (PlayerPrefs.GetInt("TotalScore") % 50).ToString() + "/50";
			
			if(BarFillAmount.fillAmount == 1f)
			{
				BarFillAmount.fillAmount = 0f;
			}
			
			// Mode 1 picks sprite index 2 and mode 2 picks index 4; any other stored value leaves
			// the sprites unchanged.
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[0];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[0];
				break;
				
				case 1:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[2];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[2];
				break;
				
				case 2:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[4];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[4];
				break;
			}
			
			
			// Runtime listeners are added here and cleared in OnDisable.
			Play.onClick.AddListener(() => { ShowLoadingScreen(); });

			GameMode.onClick.AddListener(() => { ShowGameModes(); });
        }
        private void OnDisable()
        {
            // The signal instance is checked before unregistering so that disabling does not call
            // into a missing instance.
            if (Singleton<Signal>.Instance != null)
            {
                Singleton<Signal>.Instance
                .Unregister(SignalIdentifiers.GamePlay.CoinUpdated, this);
            }
			
			Play.onClick.RemoveAllListeners();
			
			GameMode.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Callback for the CoinUpdated signal, which the skin shop emits after changing
        /// TotalScore.
        /// </summary>
        private void OnUpdateStars()
        {
            StarsText.text = PlayerPrefs.GetInt("TotalScore").ToString();
        }
        /// <summary>
        /// An empty field keeps the stored title, or falls back to "Player" when none is stored.
        /// Otherwise the typed name becomes the player's title and is saved.
        /// </summary>
        public void OnPlayerNameChanged()
        {
            AmplitudeManager.instance.LogEvent("Player name changed");
			if (PlayerName.text == string.Empty)
            {
				if (PlayerPrefs.GetString("PlayerTitle") == string.Empty)
				{
					Director.Instance.Player.Title = "Player";
					PlayerPrefs.SetString("PlayerTitle", "Player");
				}
				else
				{
					Director.Instance.Player.Title = PlayerPrefs.GetString("PlayerTitle");
				}
            }
            else
            {
                Director.Instance.Player.Title = PlayerName.text;
				PlayerPrefs.SetString("PlayerTitle", PlayerName.text);
            }
        }
		
		/// <summary>
		/// Stores the chosen mode before ShowPlayButton reads it back to pick the sprites.
		/// </summary>
		public void GameModeClicked(int gameMode)
		{
			PlayerPrefs.SetInt("CurrentGameMode", gameMode);
			
			ShowPlayButton();
		}

        public void OnSettingsClicked()
        {
            AmplitudeManager.instance.LogEvent("Settings");
            UIManager.Instance.ShowUI(UIName.Settings_Panel);
        }

        /// <summary>
        /// Type 1 is logged as skins and type 2 as buying coins. ShopType is set on the shop screen
        /// before it is shown, so its delayed load reads the new value.
        /// </summary>
        public void OnShopClicked(int shopType)
        {
            if (shopType == 1)
            {
                AmplitudeManager.instance.LogEvent("Skins");
            }
            else if (shopType == 2)
            {
                AmplitudeManager.instance.LogEvent("Buy Coins button clicked");
            }
            var shopScreen = UIManager.Instance.GetScreen(UIName.Shop_Panel) as ShopViewController;
            shopScreen.ShopType = shopType;
            UIManager.Instance.ShowUI(UIName.Shop_Panel);
        }
		
		public void ShowGameModes()
		{
			AmplitudeManager.instance.LogEvent("Game Mode");
			// The starting page is set before the scroller is activated, so it opens on the stored
			// mode.
			scrollSnap._startingPage = PlayerPrefs.GetInt("CurrentGameMode");
			GameModesScroller.SetActive(true);
			
			Play.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Hides the mode picker and restores the play button, using the same mode-to-sprite choice
		/// as OnEnable.
		/// </summary>
		public void ShowPlayButton()
		{
			GameModesScroller.SetActive(false);
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[0];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[0];
				break;
				
				case 1:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[2];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[2];
				break;
				
				case 2:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[4];
				GameMode.GetComponent<Image>().sprite = GameModeSprites[4];
				break;
			}
			Play.gameObject.SetActive(true);
		}
		/// <summary>
		/// Pressed state: it swaps in the odd-indexed sprite for the current mode, and PlayUp
		/// restores the even one.
		/// </summary>
		public void PlayDown()
		{
			Debug.Log("Game Mode : " + PlayerPrefs.GetInt("CurrentGameMode"));
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[1];
				break;
				
				case 1:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[3];
				break;
				
				case 2:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[5];
				break;
			}	
		}
		
		public void PlayUp()
		{
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[0];
				break;
				
				case 1:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[2];
				break;
				
				case 2:
				Play.GetComponent<Image>().sprite = PlayButtonSprites[4];
				break;
			}	
		}
		
		/// <summary>
		/// Pressed look for the mode button; GameModeUp reverses it.
		/// </summary>
		public void GameModeDown()
		{
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[1];
				break;
				
				case 1:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[3];
				break;
				
				case 2:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[5];
				break;
			}	
		}
		
		public void GameModeUp()
		{
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[0];
				break;
				
				case 1:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[2];
				break;
				
				case 2:
				GameMode.GetComponent<Image>().sprite = GameModeSprites[4];
				break;
			}
		}
		

        /// <summary>
        /// Opens the loading panel for the stored mode; an unknown mode opens nothing.
        /// </summary>
        public void ShowLoadingScreen()
        {
			Amplitude.Instance.logEvent("Play");
			switch (PlayerPrefs.GetInt("CurrentGameMode"))
			{
				case 0:
				UIManager.Instance.ShowUI(UIName.ClassicLoading_Panel);
				break;
				
				case 1:
				UIManager.Instance.ShowUI(UIName.BattleLoading_Panel);
				break;
				
				case 2:
				UIManager.Instance.ShowUI(UIName.SoloLoading_Panel);
				break;
			}
            
        }
		
    }
}
