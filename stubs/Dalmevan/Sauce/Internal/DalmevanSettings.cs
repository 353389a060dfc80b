// Stand-in for the SDK's settings asset, DalmevanSettings (Resources/DalmevanSettings): the no-ads
// product id, the ad network keys and ad unit ids, whether GDPR applies and the A/B cohort names.
using UnityEngine;

namespace Dalmevan.Sauce.Internal
{
    public class DalmevanSettings : ScriptableObject
    {
        public string NoAdsBundleId;
        public string AdMobAndroidAppId;
        public string TapjoyAndroidSdkKey;
        public string AndroidBannerAdUnit;
        public string AndroidInterstitialAdUnit;
        public string AndroidRewardedVideoAdUnit;
        public bool GdprApplicable = true;
        public string[] CohortNames = new string[0];

        // Resources keeps the asset until it is unloaded, so this is the same object each time.
        internal static DalmevanSettings Load()
        {
            return Resources.Load<DalmevanSettings>("DalmevanSettings");
        }
    }
}
