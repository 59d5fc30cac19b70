// Stand-in for the ad network's SDK: banners show and hide, and a rewarded video plays to its
// end and reports that it was watched. Reached only through AdsManager.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void ShowBanner()
        {
            Debug.Log("Ads: banner shown");
        }

        public static void HideBanner()
        {
            Debug.Log("Ads: banner hidden");
        }

        public static void ShowRewardedVideo(Action<bool> onFinished)
        {
            Debug.Log("Ads: rewarded video played to its end");
            onFinished(true);
        }
    }
}
