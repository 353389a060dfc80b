// Stand-in for the SDK's premium (no-ads) status, DalmevanPremium: kept in PlayerPrefs; enabling it
// removes the banner and interstitial ads.
using UnityEngine;
using Dalmevan.Sauce.Internal.Ads;

namespace Dalmevan.Sauce.Internal.IAP
{
    public static class DalmevanPremium
    {
        const string TAG = "DalmevanPremium";
        const string PlayerPrefs_Premium = "Dalmevan.Premium";

        public static bool IsPremium()
        {
            return PlayerPrefs.GetInt(PlayerPrefs_Premium, 0) == 1;
        }

        public static void EnablePremium()
        {
            DalmevanLog.Log(TAG, "Premium enabled, banner and interstitial ads disabled");
            PlayerPrefs.SetInt(PlayerPrefs_Premium, 1);
            DalmevanAds.DisableBannerAndInterstitial();
        }
    }
}
