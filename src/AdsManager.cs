using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Single persistent ad player: the menu banner and rewarded videos. The removal of ads is saved
/// in PlayerPrefs so it survives restarts.
/// </summary>
public class AdsManager : MonoBehaviour {
    /// <summary>
    /// Stored as 1 or 0; an unset key means ads are shown.
    /// </summary>
    public bool REMOVEADS
    {
        get
        {
            return PlayerPrefs.GetInt("REMOVEADS", 0) == 1;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("REMOVEADS", 1);
            else
                PlayerPrefs.SetInt("REMOVEADS", 0);
        }
    }
    public static AdsManager instance;

	void Awake ()
	{
		if(instance==null)
		{
			instance =this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ShowBanner ()
	{
		if (!REMOVEADS)
			Advertisement.ShowBanner();
	}

	public void DestroyBanner ()
	{
		Advertisement.HideBanner();
	}

	/// <summary>
	/// onWatched runs when the video was watched to its end, onUnavailable otherwise.
	/// </summary>
	public void ShowRewardVideoAd (Action onWatched, Action onUnavailable)
	{
		Advertisement.ShowRewardedVideo(watched =>
		{
			if (watched)
				onWatched();
			else
				onUnavailable();
		});
	}
}
