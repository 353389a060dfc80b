// Stand-in for the publisher SDK's facade, DalmevanSauce: the calls the game makes hand on to
// DalmevanAds, the analytics server client, consent, cohort, cross-promotion and purchase parts of
// the SDK. Initialize is the SDK's own start-up, run by the engine before the scene is built.
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics.Trackers;
using Dalmevan.Sauce.Internal.CrossPromo.Models;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.GDPR.UI;
using Dalmevan.Sauce.Internal.IAP;

public static class DalmevanSauce
{
    const string TAG = "DalmevanSauce";
    const string PlayerPrefs_Cohort = "Dalmevan.Cohort";

    // Runs at every start of the game (and again at each scene load of the tests, after
    // EngineHost.Reset has destroyed every object): the SDK's object is made again when it is gone.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize()
    {
        DalmevanGDPRCanvas.IsInitialized = false;
        MoPubManager.ClearHandlers();

        DalmevanSettings settings = DalmevanSettings.Load();
        if (settings == null)
        {
            DalmevanLog.LogW(TAG, "DalmevanSettings not found in Resources, the SDK is not started");
            return;
        }
        DalmevanLog.Log(TAG, "Initializing");

        DalmevanSauceBehaviour.EnsureInstance();

        // Analytics: without GDPR no consent is needed.
        DalmevanTrackers.SetConsent(!DalmevanGDPR.IsGdprApplicable() || DalmevanGDPR.HasAnalyticsConsent());
        DalmevanTrackers.TrackAppOpen();

        DalmevanAds.Init(new AdUnits
        {
            BannerAdUnit = settings.AndroidBannerAdUnit,
            InterstitialAdUnit = settings.AndroidInterstitialAdUnit,
            RewardedVideoAdUnit = settings.AndroidRewardedVideoAdUnit
        });
        DalmevanAds.InitializeMopub(settings);

        DalmevanGDPRCanvas.IsInitialized = true;
    }

    #region Ads

    public static void ShowBanner(Action<float> onBannerDisplayed)
    {
        DalmevanAds.ShowBanner(onBannerDisplayed);
    }

    public static void HideBanner()
    {
        DalmevanAds.HideBanner();
    }

    public static void ShowInterstitial(Action onComplete, bool ignoreConditions = false)
    {
        DalmevanAds.ShowInterstitial(onComplete, ignoreConditions);
    }

    public static bool IsRewardedVideoAvailable()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        DalmevanAds.ShowRewardedVideo(onComplete);
    }

    public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
    {
        DalmevanAds.SetInterstitialAdsDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
    }

    #endregion

    #region Analytics

    public static void OnGameStarted()
    {
        DalmevanLog.Log(TAG, "Game started");
    }

    public static void OnGameFinished(bool levelComplete, float score)
    {
        DalmevanLog.Log(TAG, $"Game finished: won {levelComplete}, score {score}");
        DalmevanAds.OnGamePlayed();
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
    {
        var parameters = new Dictionary<string, string>();
        if (eventProperties != null)
        {
            foreach (var pair in eventProperties)
            {
                parameters[pair.Key] = pair.Value == null ? null : Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        DalmevanTrackersAPI.Track(new TrackersParams
        {
            event_name = eventName,
            parameters = parameters
        },
            null,
            null,
            false
        );
    }

    #endregion

    #region Cohorts

    // The cohort is drawn once among the settings' cohort names and kept in PlayerPrefs; with no
    // cohort names the player has no cohort ("") and nothing is kept.
    public static string GetPlayerCohort()
    {
        if (PlayerPrefs.HasKey(PlayerPrefs_Cohort))
        {
            return PlayerPrefs.GetString(PlayerPrefs_Cohort);
        }

        DalmevanSettings settings = DalmevanSettings.Load();
        if (settings == null || settings.CohortNames == null || settings.CohortNames.Length == 0)
        {
            return "";
        }

        string cohort = settings.CohortNames[UnityEngine.Random.Range(0, settings.CohortNames.Length)];
        PlayerPrefs.SetString(PlayerPrefs_Cohort, cohort);
        DalmevanLog.Log(TAG, $"Player cohort drawn: \"{cohort}\"");
        return cohort;
    }

    public static void ShowCohortDebugMenu()
    {
        DalmevanLog.Log(TAG, $"Cohort debug menu: player cohort \"{GetPlayerCohort()}\"");
    }

    #endregion

    #region GDPR

    public static void RequestGdprApplicability(Action<bool> callback)
    {
        bool applicable = DalmevanGDPR.IsGdprApplicable();
        DalmevanLog.Log(TAG, $"GDPR applicable: {applicable}");
        if (callback != null) callback(applicable);
    }

    public static void ShowGDPRBanner()
    {
        if (!DalmevanGDPR.IsGdprApplicable())
        {
            DalmevanLog.Log(TAG, "GDPR not applicable, no consent banner");
            return;
        }
        DalmevanLog.Log(TAG, "Showing GDPR consent banner");
    }

    // There is no screen to close: the settings screen is logged and its callback answered at once.
    public static void ShowGDPRSettings(Action onSettingsClosed)
    {
        DalmevanLog.Log(TAG, $"Showing GDPR settings: ads consent {DalmevanGDPR.HasAdsConsent()}, analytics consent {DalmevanGDPR.HasAnalyticsConsent()}");
        if (onSettingsClosed != null) onSettingsClosed();
    }

    #endregion

    #region Cross promo

    // No cross-promotion campaign exists: every request fails.
    public static void ShowCrossPromo(Action<AssetModel> onSuccess, Action onFailure)
    {
        DalmevanLog.Log(TAG, "No cross-promo campaign to show");
        if (onFailure != null) onFailure();
    }

    public static void HideCrossPromo()
    {
        DalmevanLog.Log(TAG, "Hiding cross-promo");
    }

    #endregion

    #region Purchases

    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        DalmevanIAP.RegisterPurchaseDelegate(purchaseDelegate);
    }

    public static void Purchase(string productId)
    {
        DalmevanIAP.Purchase(productId);
    }

    public static void RestorePurchases()
    {
        DalmevanIAP.RestorePurchases();
    }

    public static bool IsPremium()
    {
        return DalmevanPremium.IsPremium();
    }

    #endregion
}
