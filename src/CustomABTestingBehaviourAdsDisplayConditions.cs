/*
 * On start, logs the three inspector values as a warning, then hands them to DalmevanSauce as the
 * interstitial ad display conditions.
 */
using UnityEngine;

public class CustomABTestingBehaviourAdsDisplayConditions : CustomABTestingBehaviourBase
{
    public int DelayInSecondsBeforeFirstInterstitialAd = 60;
    public int DelayInSecondsBetweenInterstitialAds = 30;
    public int MaxGamesBetweenInterstitialAds = 5;

    public override void SetupOnStart()
    {
        Debug.LogWarning($"SetInterstitialAdsDisplayConditions to ({DelayInSecondsBeforeFirstInterstitialAd},{DelayInSecondsBetweenInterstitialAds},{MaxGamesBetweenInterstitialAds})", this);
        // The argument order must stay the same: seconds before the first ad, seconds between ads,
        // then max games between ads.
        DalmevanSauce.SetInterstitialAdsDisplayConditions(DelayInSecondsBeforeFirstInterstitialAd, DelayInSecondsBetweenInterstitialAds, MaxGamesBetweenInterstitialAds);
    }
}
