// Stand-in for the SDK's ad unit types, AdUnits and AdUnitType: the three ad unit ids that
// DalmevanAds.Init takes, and the kind of ad unit that DalmevanAds.SetAdUnit sets.
namespace Dalmevan.Sauce.Internal.Ads
{
    public class AdUnits
    {
        public string BannerAdUnit;
        public string InterstitialAdUnit;
        public string RewardedVideoAdUnit;
    }

    public enum AdUnitType
    {
        Banner,
        Interstitial,
        RewardedVideo
    }
}
