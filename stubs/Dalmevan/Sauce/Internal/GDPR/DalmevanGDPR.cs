// Stand-in for the SDK's privacy consent module, DalmevanGDPR: whether GDPR applies comes from the
// settings; the consents are kept in PlayerPrefs (1 = given; no answer yet = not given); the
// advertising id is a random id made once per install and kept in PlayerPrefs.
using System;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.GDPR
{
    public static class DalmevanGDPR
    {
        const string PlayerPrefs_AdsConsent = "Dalmevan.GDPRConsent.Ads";
        const string PlayerPrefs_AnalyticsConsent = "Dalmevan.GDPRConsent.Analytics";
        const string PlayerPrefs_Idfa = "Dalmevan.IDFA";

        public static bool IsGdprApplicable()
        {
            DalmevanSettings settings = DalmevanSettings.Load();
            return settings != null && settings.GdprApplicable;
        }

        public static bool HasAdsConsent()
        {
            return PlayerPrefs.GetInt(PlayerPrefs_AdsConsent, 0) == 1;
        }

        public static bool HasAnalyticsConsent()
        {
            return PlayerPrefs.GetInt(PlayerPrefs_AnalyticsConsent, 0) == 1;
        }

        public static string GetIDFA()
        {
            if (!PlayerPrefs.HasKey(PlayerPrefs_Idfa))
            {
                PlayerPrefs.SetString(PlayerPrefs_Idfa, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(PlayerPrefs_Idfa);
        }
    }
}
