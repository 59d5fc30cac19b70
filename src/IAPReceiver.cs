/*
 * While enabled, listens to IAPManager's static purchase-success event and credits the bought
 * product by its ID. Each known ID adds a fixed number of stars to TotalScore in PlayerPrefs and
 * emits CoinUpdated. The super pack also sets REMOVEADS, removes the banner and adds 10000. An
 * unknown ID changes nothing.
 */
using UnityEngine;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine.Purchasing;

public class IAPReceiver : MonoBehaviour
{
    private void OnEnable()
    {
        IAPManager.OnPurchaseSuccess += ProcessPurchase;
    }

    private void OnDisable()
    {
        // The event is static, so without this step it would keep calling a disabled or destroyed
        // receiver.
        IAPManager.OnPurchaseSuccess -= ProcessPurchase;
    }

    void ProcessPurchase(string id)
    {
        if (id == "com.agl.gulpp.superpack")
        {
            AdsManager.instance.REMOVEADS = true;
            AdsManager.instance.DestroyBanner();
            // Reads, adds and writes back the PlayerPrefs value; a missing key counts as 0.
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 10000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }
        else if (id == "com.agl.gulpp.2000stars")
        {
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 2000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }
        else if (id == "com.agl.gulpp.2000star")
        {
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 2000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }
        else if (id == "com.agl.gulpp.10000stars")
        {
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 10000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }
        else if (id == "com.agl.gulpp.22000stars")
        {
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 22000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }
        else if (id == "com.agl.gulp.48000stars")
        {
            PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + 48000);
            Signal.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
        }

    }
}
