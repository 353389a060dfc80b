/*
 * Holds the game's ad state in static fields and drives the MoPub SDK on Android. Init stores the
 * ad unit ids and must run before InitializeMopub, which starts the SDK with the first non-empty
 * id and the consent-aware network settings. When the SDK reports it is ready, OnSdkInitialized
 * applies consent and starts the RequestAds coroutine, which creates the banner, interstitial and
 * rewarded video objects. Show calls made before that point are refused or, for the banner, queued
 * until then. Premium status, an active subscription and the interstitial display conditions
 * decide whether each show request actually reaches the SDK.
 */
using System.Collections;
using UnityEngine;
using Dalmevan.Sauce.Internal.Ads.MopubMediation;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.IAP;

namespace Dalmevan.Sauce.Internal.Ads
{
    static internal class DalmevanAds
    {
        const string TAG = "DalmevanAds";

        //Ad objects
        static BannerAd _bannerAd;
        /// <summary>
        /// Each ad object stays null when its ad unit is empty, when the user is premium (banner
        /// and interstitial only) or when the mediation type is not Mopub, and every show method
        /// checks for that.
        /// </summary>
        static InterstitialAd _interstitialAd;
        static RewardedVideoAd _rewardedVideoAd;

        //Ad display conditions
        static InterstitialAdDisplayConditions _interstitialAdDisplayConditions;

        //Private fields
        static bool _isSdkInitialized;
        /// <summary>
        /// _bannerShouldShow and _bannerCallback hold a banner request made before the SDK is
        /// ready, so RequestAds can replay it; _bannerShown records the last show or hide request,
        /// not whether an ad actually rendered.
        /// </summary>
        static bool _bannerShown, _bannerShouldShow;
        static System.Action<float> _bannerCallback;
        static string _bannerAdUnit, _interstitialAdUnit, _rewardedVideoAdUnit;
        /// <summary>
        /// Stays Unspecified until Init or GetCurrentMediation sets it, and the Update*AdUnit
        /// methods build objects only when it is Mopub.
        /// </summary>
        static MediationType _currentMediationType = MediationType.Unspecified;

        /// <summary>
        /// PlayerPrefs key under which GetCurrentMediation keeps its first-launch choice across
        /// sessions.
        /// </summary>
        const string kMediationType = "DalmevanAds_MediationType";

        /// <summary>
        /// Initalize mopub as mediation manager
        /// </summary>
        /// <param name="settings">DalmevanSauce settings pointing ad ids.</param>
        public static void InitializeMopub(DalmevanSettings settings)
        {
            //Get the first available ad unit (for init).
            var initId = _bannerAdUnit;
            // Falls back from banner to interstitial to rewarded video; if Init has not stored any
            // id yet, initId ends up null or empty.
            if (string.IsNullOrEmpty(initId)) initId = _interstitialAdUnit;
            if (string.IsNullOrEmpty(initId)) initId = _rewardedVideoAdUnit;
            DalmevanLog.Log(TAG, "Initializing Mopub with adUnit: " + initId);

            //Event on entialization
            MoPubManager.OnSdkInitializedEvent += OnSdkInitialized;

            //Set network configurations.
            var config = new MoPubBase.SdkConfiguration
            {
                AdUnitId = initId,
                LogLevel = MoPubBase.LogLevel.MPLogLevelDebug,
                MediatedNetworks = new MoPubBase.MediatedNetwork[]
                {
                    new MoPubBase.SupportedNetwork.AdMob
                    {
                        // The AdMob entry passes npa as "1" only when GDPR applies and ads consent
                        // is missing, for example an EU user who declined; every other case passes
                        // "0".
                        NetworkConfiguration = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "appid", settings.AdMobAndroidAppId }
                        },
                        MediationSettings = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "npa", (DalmevanGDPR.IsGdprApplicable() && !DalmevanGDPR.HasAdsConsent()) ? "1":"0" }
                        }
                    },
                    new MoPubBase.SupportedNetwork.Tapjoy
                    {
                        NetworkConfiguration = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "sdkKey", settings.TapjoyAndroidSdkKey }
                        }
                    },
                    new MoPubBase.SupportedNetwork.AppLovin(),
                    new MoPubBase.SupportedNetwork.AdColony(),
                    new MoPubBase.SupportedNetwork.Chartboost(),
                    new MoPubBase.SupportedNetwork.Facebook(),
                    new MoPubBase.SupportedNetwork.IronSource(),
                    new MoPubBase.SupportedNetwork.OnebyAOL(),
                    new MoPubBase.SupportedNetwork.Unity(),
                    new MoPubBase.SupportedNetwork.Vungle()
                }
            };

            //Init MoPub
            MoPubAndroid.InitializeSdk(config);
        }

        /// <summary>
        /// Runs once, since it unsubscribes itself first, and it must set _isSdkInitialized before
        /// RequestAds runs, so that SetAdUnit builds ad objects instead of only storing the ids.
        /// </summary>
        private static void OnSdkInitialized(string adUnit)
        {
            //Unregister event, we are using it for Mopub only.
            MoPubManager.OnSdkInitializedEvent -= OnSdkInitialized;
            DalmevanLog.Log(TAG, "Mopub Initialized");
            // Consent is pushed to MoPub only when GDPR applies; otherwise the SDK keeps its own
            // default.
            DalmevanLog.Log(TAG, $"Granting consent to MoPub: applicable: {DalmevanGDPR.IsGdprApplicable()} - consent: {DalmevanGDPR.HasAdsConsent()}");
            //Grant consent to Mopub.
            if (DalmevanGDPR.IsGdprApplicable())
                SetConsent(DalmevanGDPR.HasAdsConsent());
            _isSdkInitialized = true;

            DalmevanSauceBehaviour.InvokeCoroutine(RequestAds());
        }

        /// <summary>
        /// Waits 0.1 seconds, then creates the banner, interstitial and rewarded video objects one
        /// frame apart.
        /// </summary>
        static IEnumerator RequestAds()
        {
            yield return new WaitForSeconds(0.1f);
            SetAdUnit(AdUnitType.Banner, _bannerAdUnit);
            yield return null;
            SetAdUnit(AdUnitType.Interstitial, _interstitialAdUnit);
            yield return null;
            SetAdUnit(AdUnitType.RewardedVideo, _rewardedVideoAdUnit);
            yield return null;
            //Show banner if requested before init.
            if (_bannerShouldShow)
            {
                // The SDK is initialized by now, so ShowBanner goes through its real checks, and
                // the pending request is cleared afterwards so it is not replayed.
                DalmevanLog.Log(TAG, "Showing banner called before initialization ...");
                ShowBanner(_bannerCallback);
                _bannerShouldShow = false;
                _bannerCallback = null;
            }
        }

        /// <summary>
        /// Ids stored here are only read later, by InitializeMopub and RequestAds, and existing
        /// display conditions are kept so their counters survive a second call.
        /// </summary>
        public static void Init(AdUnits adUnits)
        {
            DalmevanLog.Log(TAG, $"Initializing Ads with: {adUnits.BannerAdUnit}, {adUnits.InterstitialAdUnit}, {adUnits.RewardedVideoAdUnit}");

            _bannerAdUnit = adUnits.BannerAdUnit;
            _interstitialAdUnit = adUnits.InterstitialAdUnit;
            _rewardedVideoAdUnit = adUnits.RewardedVideoAdUnit;

            //Init Ad display conditions.
            if (_interstitialAdDisplayConditions == null)
                _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions();

            // Forces the mediation type to Mopub, so after Init GetCurrentMediation returns the
            // cached value and does not read PlayerPrefs.
            _currentMediationType = DalmevanAds.MediationType.Mopub;
        }

        /// <summary>
        /// The first time the type is unspecified, it loads a value from PlayerPrefs and caches it
        /// in the field for the rest of the session.
        /// </summary>
        public static MediationType GetCurrentMediation()
        {
            if (_currentMediationType == DalmevanAds.MediationType.Unspecified)
            {
                if (!PlayerPrefs.HasKey(kMediationType))
                {
                    DalmevanLog.Log(TAG, "DalmevanAds: First time app launch, selecting mediation...");

                    // The integer overload of Random.Range excludes its upper bound, so this
                    // stores either 0 or 1 on the first launch only.
                    int rndMediation = Random.Range(0, 2);
                    PlayerPrefs.SetInt(kMediationType, rndMediation);
                }

                var mediationType = (MediationType)PlayerPrefs.GetInt(kMediationType, 0);
                DalmevanLog.Log(TAG, "DalmevanAds: Current mediation: " + mediationType);
                _currentMediationType = mediationType;
            }

            return _currentMediationType;
        }

        /// <summary>
        /// After SDK init, this replaces the live ad object through the Update methods; before
        /// init, it only stores the id for RequestAds. Premium users never get a banner or
        /// interstitial unit; the rewarded video unit is always accepted.
        /// </summary>
        internal static void SetAdUnit(AdUnitType adUnitType, string adUnit)
        {
            if (_isSdkInitialized)
            {
                DalmevanLog.Log(TAG, $"Mopub is initialized - Setting {adUnitType.ToString()} adunit {adUnit}");
                //Mopub Adunits are set at init, so we have to actually change the ad unit.
                if (adUnitType == AdUnitType.Banner && !DalmevanPremium.IsPremium())
                    UpdateBannerAdUnit(adUnit);

                else if (adUnitType == AdUnitType.Interstitial && !DalmevanPremium.IsPremium())
                    UpdateInterstitialAdUnit(adUnit);

                else if (adUnitType == AdUnitType.RewardedVideo)
                    UpdateRewardedVideoAdUnit(adUnit);
            }
            else
            {
                if (adUnitType == AdUnitType.Banner && !DalmevanPremium.IsPremium())
                    _bannerAdUnit = adUnit;

                else if (adUnitType == AdUnitType.Interstitial && !DalmevanPremium.IsPremium())
                    _interstitialAdUnit = adUnit;

                else if (adUnitType == AdUnitType.RewardedVideo)
                    _rewardedVideoAdUnit = adUnit;

                DalmevanLog.Log(TAG, $"Mopub is not initialized. Ignoring ad unit {adUnitType.ToString()} {adUnit}");
            }
        }

        /// <summary>
        /// Replaces the whole conditions object, so no state from the previous instance carries
        /// over to the new pacing values.
        /// </summary>
        public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
        }

        internal static string GetAdConditionsState()
        {
            if (_interstitialAdDisplayConditions == null) return "Ads not initialized";
            return _interstitialAdDisplayConditions.GetCurrentStateToString();
        }

        /// <summary>
        /// Checks run in order: not initialized (queue the request, last callback wins), premium,
        /// subscription, no banner object, already shown.
        /// </summary>
        public static void ShowBanner(System.Action<float> onBannerDisplayed)
        {
            if (!_isSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will show after MoPub init");
                _bannerShouldShow = true;
                _bannerCallback = onBannerDisplayed;
                return;
            }
            if (DalmevanPremium.IsPremium())
            {
                DalmevanLog.Log(TAG, "User is premium, not displaying banner");
                return;
            }
            if (DalmevanIAP.IsSubscribed())
            {
                DalmevanLog.Log(TAG, "User has an active subscription, ads disabled");
                return;
            }
            if (_bannerAd == null)
            {
                DalmevanLog.Log(TAG, "No registered banner ad unit.");
                return;
            }
            if (_bannerShown)
            {
                DalmevanLog.Log(TAG, "Banner is already showing");
            }
            else
            {
                _bannerShown = true;
                // The callback is attached as a handler of the banner's shown event, which
                // supplies the float argument, and is not removed here.
                if (onBannerDisplayed != null) _bannerAd.OnAdShown += onBannerDisplayed;
                DalmevanLog.Log(TAG, "Showing banner ...");
                _bannerAd.Show();
            }
        }

        /// <summary>
        /// Before init, or after it while no banner object exists yet, this cancels a queued
        /// request; with a banner it hides it only if a show was requested.
        /// </summary>
        public static void HideBanner()
        {
            if (!_isSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will no longer show after MoPub init");
                //Hiding banner, will not display the banner once init completed.
                _bannerShouldShow = false;
                _bannerCallback = null;
                return;
            }
            if (_bannerAd == null)
            {
                DalmevanLog.Log(TAG, "No registered banner ad unit.");
                _bannerShouldShow = false;
                return;
            }
            if (!_bannerShown)
            {
                DalmevanLog.Log(TAG, "Banner is not displayed");
            }
            else
            {
                _bannerShown = false;
                DalmevanLog.Log(TAG, "Hiding banner ...");
                _bannerAd.Hide();
            }
        }

        public static bool IsBannerShowing()
        {
            return _bannerShown;
        }

        internal static bool IsInterstitialAvailable()
        {
            return _interstitialAd != null && _interstitialAd.IsLoaded();
        }

        /// <summary>
        /// Every refusal path still calls onComplete, so a caller waiting on it can continue
        /// whether or not an ad appears; ignoreConditions skips only the pacing check, not the
        /// premium, subscription or loaded checks.
        /// </summary>
        public static void ShowInterstitial(System.Action onComplete, bool ignoreConditions = false)
        {
            //Do not show interstitial ads if user is premium.
            if (DalmevanPremium.IsPremium())
            {
                DalmevanLog.Log(TAG, "User is premium, not displaying interstitial");
                if (onComplete != null) onComplete();
                return;
            }
            //Do not show interstitial ads if user has an active subscription.
            if (DalmevanIAP.IsSubscribed())
            {
                DalmevanLog.Log(TAG, "User has an active subscription, ads disabled");
                if (onComplete != null) onComplete();
                return;
            }
            if (_interstitialAd == null)
            {
                DalmevanLog.Log(TAG, "No registered interstitial ad unit.");
                if (onComplete != null) onComplete();
                return;
            }
            if (!ignoreConditions && !_interstitialAdDisplayConditions.AreConditionsMet())
            {
                DalmevanLog.Log(TAG, "Interstitial ad display conditions not met.");
                if (onComplete != null) onComplete();
                return;
            }
            if (!_interstitialAd.IsLoaded())
            {
                DalmevanLog.Log(TAG, "Interstitial ad is not loaded yet.");
                if (onComplete != null) onComplete();
                return;
            }
            DalmevanLog.Log(TAG, "Displaying an interstitial ad ...");
            //Update interstitial ad displayed counter if necessary.
            _interstitialAd.OnComplete += _interstitialAdDisplayConditions.InterstitialDisplayed;
            if (onComplete != null) _interstitialAd.OnComplete += onComplete;
            DalmevanAnalytics.OnFsShown();
            _interstitialAd.Show();
        }

        /// <summary>
        /// True only when a rewarded video object exists and reports that an ad is loaded.
        /// </summary>
        public static bool IsRewardedVideoAvailable()
        {
            return _rewardedVideoAd != null && _rewardedVideoAd.IsLoaded();
        }

        /// <param name="onComplete"> return true if the rewarded video is finished.</param>
        public static void ShowRewardedVideo(System.Action<bool> onComplete)
        {
            // There is no premium or subscription check, so rewarded videos stay available to
            // those users; refusals report false to the callback.
            if (_rewardedVideoAd == null)
            {
                DalmevanLog.Log(TAG, "No registered rewarded video ad unit.");
                if (onComplete != null) onComplete(false);
                return;
            }
            if (!_rewardedVideoAd.IsLoaded())
            {
                DalmevanLog.Log(TAG, "Rewarded video ad is not loaded yet.");
                if (onComplete != null) onComplete(false);
                return;
            }
            DalmevanLog.Log(TAG, "Displaying a rewarded video ad ...");
            //Update rewarded video ad displayed counter if necessary.
            _rewardedVideoAd.OnComplete += _interstitialAdDisplayConditions.RewardedVideoDisplayed;
            if (onComplete != null) _rewardedVideoAd.OnComplete += onComplete;
            DalmevanAnalytics.OnRvShown();
            _rewardedVideoAd.Show();
        }

        /// <summary>
        /// Safe to call before Init, because it does nothing while the conditions object is still
        /// null.
        /// </summary>
        public static void OnGamePlayed()
        {
            if (_interstitialAdDisplayConditions != null) _interstitialAdDisplayConditions.GamePlayed();
        }

        #region Private methods
        /// <summary>
        /// The old banner is destroyed before an empty id is checked, so an empty id removes any
        /// banner that already exists.
        /// </summary>
        private static void UpdateBannerAdUnit(string adUnit)
        {
            //Destroy banner if already initialized.
            if (_bannerAd != null)
            {
                _bannerAd.Destroy();
                _bannerAd = null;
            }
            //No banner will be shown if the adUnit is null or empty.
            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Banner ad unit is empty, no banners will be fetched or displayed.");
                return;
            }
            // Only the Mopub case builds a banner; any other mediation type leaves _bannerAd null.
            switch (_currentMediationType)
            {
                case MediationType.Mopub:
                    _bannerAd = new MopubBanner(adUnit);
                    break;
            }
        }

        /// <summary>
        /// Same destroy-then-rebuild pattern as the banner, applied to the interstitial.
        /// </summary>
        private static void UpdateInterstitialAdUnit(string adUnit)
        {
            //Destroy interstitial if already initialized.
            if (_interstitialAd != null)
            {
                _interstitialAd.Destroy();
                _interstitialAd = null;
            }
            //No interstitial will be shown if the adUnit is null or empty.
            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Interstitial ad unit is empty, no interstitial ad will be fetched or displayed.");
                return;
            }
            switch (_currentMediationType)
            {
                case MediationType.Mopub:
                    _interstitialAd = new MopubInterstitial(adUnit, true);
                    break;
            }
        }

        /// <summary>
        /// Same destroy-then-rebuild pattern, applied to the rewarded video object.
        /// </summary>
        private static void UpdateRewardedVideoAdUnit(string adUnit)
        {
            //Destroy rewarded video if already initialized.
            if (_rewardedVideoAd != null)
            {
                _rewardedVideoAd.Destroy();
                _rewardedVideoAd = null;
            }
            //No rewarded video will be displayed if the adUnit is null or empty.
            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Rewarded video ad unit is empty, no rewarded video ad will be fetched or displayed.");
                return;
            }
            switch (_currentMediationType)
            {
                case MediationType.Mopub:
                    _rewardedVideoAd = new MopubRewardedVideo(adUnit, true);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Leaves rewarded video untouched; a later SetAdUnit for a non-premium user after init
        /// would create these objects again.
        /// </summary>
        public static void DisableBannerAndInterstitial()
        {
            if (_bannerAd != null)
            {
                _bannerAd.Destroy();
                _bannerAd = null;
                _bannerShown = false;
            }

            if (_interstitialAd != null)
            {
                _interstitialAd.Destroy();
                _interstitialAd = null;
            }
        }

        /// <summary>
        /// Forwards the consent choice to MoPub's partner API; OnSdkInitialized calls it only when
        /// GDPR applies.
        /// </summary>
        public static void SetConsent(bool consent)
        {
            if (consent)
                MoPubAndroid.PartnerApi.GrantConsent();
            else
                MoPubAndroid.PartnerApi.RevokeConsent();
        }

        public enum MediationType
        {
            /// <summary>
            /// Zero is the sentinel GetCurrentMediation uses to mean that no mediation type has
            /// been chosen yet.
            /// </summary>
            Unspecified = 0,
            Mopub
        }
    }
}
