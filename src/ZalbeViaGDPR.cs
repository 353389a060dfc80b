/*
 * Handles the privacy consent UI through DalmevanSauce. At Start it asks whether GDPR applies and
 * shows or hides GDPRButtonRootObject to match. A coroutine waits until DalmevanGDPRCanvas is
 * initialized before it shows the consent banner, and the banner is shown again each time
 * GameLogic enters GameStateMenu. ResetGDPRConsent, run from the context menu, writes 0 to the
 * stored ads and analytics consent keys.
 */
using System.Collections;
using UnityEngine;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.GDPR.UI;

public class ZalbeViaGDPR : MonoBehaviour
{
    static private ZalbeViaGDPR _instance = null;

    public bool OverrideSetConsents = false;
    public bool OverrideConsentValue = false;

    public GameObject GDPRButtonRootObject = null;

	#region PlayerPref

	private const string PlayerPrefs_GdprAdsConsent = "Dalmevan.GDPRConsent.Ads";

	private const string PlayerPrefs_GdprAnalyticsConsent = "Dalmevan.GDPRConsent.Analytics";

	#endregion PlayerPref

    public static ZalbeViaGDPR Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZalbeViaGDPR>();
            }

            return _instance;
        }
    }

    [ContextMenu("Reset GDPR Consent")]
    public void ResetGDPRConsent()
    {
	    PlayerPrefs.SetInt(PlayerPrefs_GdprAdsConsent, 0);
	    PlayerPrefs.SetInt(PlayerPrefs_GdprAnalyticsConsent, 0);
    }

    void Start()
    {
        // The answer arrives through this callback, so the button's visibility may be set after
        // Start has returned.
        DalmevanSauce.RequestGdprApplicability(
            isApplicable =>
            {
                if (isApplicable)
                {
                    if (GDPRButtonRootObject)
                    {
                        GDPRButtonRootObject.SetActive(true);
                    }
                }
                else
                {
                    if (GDPRButtonRootObject)
                    {
                        GDPRButtonRootObject.SetActive(false);
                    }
                }
            });

        // The first banner is shown from the coroutine rather than here, because it must wait
        // until DalmevanGDPRCanvas is initialized.
        StartCoroutine("CRT");

        GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
    }

    void OnStateChanged(State oldState, State newState)
    {
        if (newState is GameStateMenu)
        {
            ShowGDPRBanner();
        }
    }

    IEnumerator CRT()
    {
        // Checks once per frame with no timeout; if the canvas never initializes, the banner is
        // never shown from here.
        while (!DalmevanGDPRCanvas.IsInitialized)
        {
            yield return null;
        }

        Debug.LogWarning("EXO - Menu - Showing GDPR Banner");
        ShowGDPRBanner();
    }

    [ContextMenu("Show GDPR Banner")]
    public void ShowGDPRBanner()
    {
        DalmevanSauce.ShowGDPRBanner();
    }

    [ContextMenu("Show GDPR")]
    public void ShowGDPRSettings()
    {
        DalmevanSauce.ShowGDPRSettings(null);
    }
}
