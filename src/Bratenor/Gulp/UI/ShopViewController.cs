/*
 * Shop screen that switches between a skins panel (ShopType 1) and a coins panel (ShopType 2),
 * with the matching tab button drawn pressed. On enable it wires the three buttons, listens for
 * the signal asking for the coins panel, and loads the panel 0.1 seconds later. Listeners and the
 * signal are removed on disable.
 */
using UnityEngine;
using Bratenor.Game.UI;
using UnityEngine.UI;
using Bratenor.Game.Signal;
using Bratenor.Game.Core;

namespace Bratenor.Gulp.UI
{
	public class ShopViewController : UIScreen,ISignal
	{
		public Button CoinsBtn, SkinsBtn, ExitBtn;

		private void OnEnable()
        {
        	ExitBtn.onClick.AddListener(OnExitClicked);
        	SkinsBtn.onClick.AddListener(OnSkinsClicked);
        	CoinsBtn.onClick.AddListener(OnCoinsClicked);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.GamePlay.SwitchToCoinScreen, this, OnSwitchToCoinScreen);
            // ShowShop reads ShopType when the delay ends, so a value set during that 0.1 seconds
            // still takes effect.
            Invoke(nameof(ShowShop), .1f);
        }

        private void OnDisable()
        {
            ExitBtn.onClick.RemoveListener(OnExitClicked);
            SkinsBtn.onClick.RemoveListener(OnSkinsClicked);
            CoinsBtn.onClick.RemoveListener(OnCoinsClicked);
            if (Singleton<Signal>.Instance != null)
            {
                Singleton<Signal>.Instance.Unregister(SignalIdentifiers.GamePlay.SwitchToCoinScreen, this);
            }
        }

        private void ShowShop()
        {
            LoadShop(ShopType);
        }   

        public Sprite SkinsNormal, CoinsNormal;
        public Sprite SkinsPressed, CoinsPressed;
        public int ShopType;

		/// <summary>
		/// Branches on the ShopType field. Any value other than 1 or 2 shows no panel and leaves
		/// the tab sprites as they are.
		/// </summary>
		private void LoadShop(int shopType)
        {
			if (ShopType == 1)
			{
                UIManager.Instance.ShowUI(UIName.Panel_Buy_Skins);
                SkinsBtn.GetComponent<Image>().sprite = SkinsPressed;
                CoinsBtn.GetComponent<Image>().sprite = CoinsNormal;
            }
			else if (ShopType == 2)
			{
                Debug.Log("Signal Called.");
                UIManager.Instance.ShowUI(UIName.Panel_Buy_Stars);
                CoinsBtn.GetComponent<Image>().sprite = CoinsPressed;
                SkinsBtn.GetComponent<Image>().sprite = SkinsNormal;
            }
		}

        /// <summary>
        /// Raised by the skin shop when coins run short, after it has already called Back.
        /// </summary>
        private void OnSwitchToCoinScreen()
        {
            ShopType = 2;
            LoadShop(ShopType);
        }

		void OnExitClicked()
		{
			UIManager.Instance.Back();
			// Back is called twice, once for each screen put up on entry: the shop and the buy
			// panel that LoadShop showed.
			UIManager.Instance.Back();
		}
		
		void OnSkinsClicked()
		{
            // Back runs before the new panel is shown, the same order the skin shop uses before it
            // signals a switch to coins.
            UIManager.Instance.Back();
            ShopType = 1;
            LoadShop(ShopType);
        }
		
		void OnCoinsClicked()
		{
            UIManager.Instance.Back();
            ShopType = 2;
            LoadShop(ShopType);
        }
    }
}
