/*
 * A shop screen that wires six buttons while it is enabled: five start a store purchase for a
 * product ID and one plays a reward video. Purchases only go through IAPManager, and the stars are
 * credited when IAPReceiver handles the success event. A watched video adds 200 to the saved
 * TotalScore and emits CoinUpdated so listeners refresh.
 */
using UnityEngine;
using Bratenor.Game.UI;
using UnityEngine.UI;
using Bratenor.Game;
using Bratenor.Game.Signal;
using Bratenor.Gulp.Game;
using Bratenor.Game.Core;

namespace Bratenor.Gulp.UI
{
    public class CoinShopViewController : UIScreen
    {
        [SerializeField] private Button m_SuperPack;
        [SerializeField] private Button m_2000Stars;
        [SerializeField] private Button m_10000Stars;
        [SerializeField] private Button m_22000Stars;
        [SerializeField] private Button m_48000Stars;
        [SerializeField] private Button m_video;
        /// <summary>
        /// Listeners are added on every enable and removed in OnDisable, so showing the screen
        /// again does not stack duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            m_SuperPack.onClick.AddListener(() => {
                BuyStars("com.agl.gulpp.superpack"); });
            m_2000Stars.onClick.AddListener(() => {
                BuyStars("com.agl.gulpp.2000stars"); });
            m_10000Stars.onClick.AddListener(() => {
                BuyStars("com.agl.gulpp.10000stars"); });
            m_22000Stars.onClick.AddListener(() => {
                BuyStars("com.agl.gulpp.22000stars"); });
            m_48000Stars.onClick.AddListener(() => {
                BuyStars("com.agl.gulp.48000stars"); });
            m_video.onClick.AddListener(() => {
                PlayVideoAd(); });
        }

        private void OnDisable()
        {
            // RemoveAllListeners clears every listener added from code, including any added by
            // other scripts. Listeners set in the Inspector stay.
            m_SuperPack.onClick.RemoveAllListeners();
            m_2000Stars.onClick.RemoveAllListeners();
            m_10000Stars.onClick.RemoveAllListeners();
            m_22000Stars.onClick.RemoveAllListeners();
            m_48000Stars.onClick.RemoveAllListeners();
            m_video.onClick.RemoveAllListeners();
        }

        public void BuyStars(string id)
        {
            IAPManager.instance.BuyProductID(id);
        }

        private void PlayVideoAd()
        {
            Debug.Log("Play video ad");
            // The first callback runs after a rewarded view, the second when no ad can be shown.
            AdsManager.instance.ShowRewardVideoAd(() =>
            {
                // A missing key reads as 0, so the first reward stores 200.
                PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 200);
                Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);

            }, () =>
            {
                Debug.Log("No video ads available");
            });
        }
    }
}
