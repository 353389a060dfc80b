// Stand-in for the SDK's interstitial pacing rule, InterstitialAdDisplayConditions, which
// DalmevanAds asks before it shows an interstitial.
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    internal class InterstitialAdDisplayConditions
    {
        public readonly int DelayInSecondsBeforeFirstInterstitialAd;
        public readonly int DelayInSecondsBetweenInterstitialAds;
        public readonly int MaxGamesBetweenInterstitialAds;

        // Times are Time.realtimeSinceStartup; "the start" is when these conditions were made.
        readonly float _startTime;
        bool _adShown;
        float _lastAdTime;
        int _gamesSinceLastAd;

        // The stand-in's defaults: 30 s before the first interstitial, 30 s or 3 games between two.
        public InterstitialAdDisplayConditions() : this(30, 30, 3)
        {
        }

        public InterstitialAdDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            DelayInSecondsBeforeFirstInterstitialAd = delayInSecondsBeforeFirstInterstitialAd;
            DelayInSecondsBetweenInterstitialAds = delayInSecondsBetweenInterstitialAds;
            MaxGamesBetweenInterstitialAds = maxGamesBetweenInterstitialAds;
            _startTime = Time.realtimeSinceStartup;
        }

        // Met when at least DelayInSecondsBeforeFirstInterstitialAd seconds have passed since the
        // start, and either no ad has been shown yet, or since the last interstitial or rewarded
        // video ended at least DelayInSecondsBetweenInterstitialAds seconds have passed or at least
        // MaxGamesBetweenInterstitialAds games have been played.
        public bool AreConditionsMet()
        {
            float now = Time.realtimeSinceStartup;
            if (now - _startTime < DelayInSecondsBeforeFirstInterstitialAd)
            {
                return false;
            }
            if (!_adShown)
            {
                return true;
            }
            return now - _lastAdTime >= DelayInSecondsBetweenInterstitialAds
                || _gamesSinceLastAd >= MaxGamesBetweenInterstitialAds;
        }

        public void InterstitialDisplayed()
        {
            AdDisplayed();
        }

        // A rewarded video restarts the wait, watched to the end or not.
        public void RewardedVideoDisplayed(bool watchedToEnd)
        {
            AdDisplayed();
        }

        public void GamePlayed()
        {
            _gamesSinceLastAd++;
        }

        public string GetCurrentStateToString()
        {
            float now = Time.realtimeSinceStartup;
            string sinceLastAd = _adShown ? $"{now - _lastAdTime:0.0} s" : "no ad yet";
            return $"Interstitial conditions {(AreConditionsMet() ? "met" : "not met")}: "
                + $"{now - _startTime:0.0} s since start (first ad after {DelayInSecondsBeforeFirstInterstitialAd} s), "
                + $"last ad: {sinceLastAd} (next after {DelayInSecondsBetweenInterstitialAds} s), "
                + $"{_gamesSinceLastAd} games since last ad (or after {MaxGamesBetweenInterstitialAds} games)";
        }

        void AdDisplayed()
        {
            _adShown = true;
            _lastAdTime = Time.realtimeSinceStartup;
            _gamesSinceLastAd = 0;
        }
    }
}
