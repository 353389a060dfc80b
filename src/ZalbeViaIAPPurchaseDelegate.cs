/*
 * Drives the no-ads purchase flow against the Dalmevan Sauce store. Awake reads the no-ads product
 * id from the DalmevanSettings resource, locks the buttons, wires the buy button and registers this
 * component as purchase delegate, so store callbacks arrive at the IPurchaseDelegate methods
 * below. OnInitializeSuccess unlocks buttons only for players who are not premium. PurchaseNoAds
 * and RestorePurchases lock buttons while a request is pending, and the complete or failure
 * callback unlocks them again. IsNextPurchaseRestore marks that the next callback answers a
 * restore, so that callback also hides the blocking overlay and re-enables the restore button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Dalmevan.Sauce.Internal;
using Dalmevan.Sauce.Internal.IAP;

/// <summary>
/// 1- Setup your virtual button on Editor
/// 2- Setup your virtual button on Dalmevan console
/// 3- Put your bundleId in the Dalmevan settings
/// 4- Put your products ids in the unity IAPs editor
/// 5- In Dalmevan settings IAP tab, associate Google and Amazon ids to your products ids
/// 6- Enjoy :)
/// </summary>
public class ZalbeViaIAPPurchaseDelegate : MonoBehaviour, IPurchaseDelegate
{
    private const string TAG = "NoAdsButton";

    /// <summary>
    /// Filled in Awake; the callbacks compare incoming product ids against it, so completing any
    /// other product never grants premium.
    /// </summary>
    private string _noAdsBundleId;

    public Button OpenNoAdsScreenPurchaseButton;
    public Canvas NoAdsScreenCanvas;
    public GameObject RestorePurchasesRootGameObject;
    public Button RestorePurchasesButton;
    public Canvas DisableScreenCanvas;

    public Button CancelButton;
    public Button BuyButton;

    private static ZalbeViaIAPPurchaseDelegate _instance;
    /// <summary>
    /// Returns the instance set in Awake, or searches the scene if none is set yet; stays null when
    /// no such component exists.
    /// </summary>
    public static ZalbeViaIAPPurchaseDelegate Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZalbeViaIAPPurchaseDelegate>();
            }
            return _instance;
        }
    }

	private void SetOpenNoAdsScreenButtonInteractable(bool interactable)
	{
		Debug.LogWarning("EXO - SetNoAdsButtonInteractable " + interactable);
		OpenNoAdsScreenPurchaseButton.interactable = interactable;
	}

	private void SetNoAdsScreenActive(bool active)
	{
		Debug.LogWarning("EXO - SetNoAdsScreenActive " + active);
		NoAdsScreenCanvas.enabled = active;
	}

	public bool EditorOnly_OverrideKeepActiveRestorePurchasesButton = false;

    private void Awake()
    {
        _instance = this;
        SetOpenNoAdsScreenButtonInteractable(false);

		// A missing settings asset or an empty no-ads id throws here, which leaves the buy
		// listener unwired and this delegate unregistered.
		DalmevanSettings settings = Resources.Load<DalmevanSettings>("DalmevanSettings");

        if (settings == null)
        {
            throw new Exception("[NoAdsButton] Couldn't find DalmevanSettings.");
        }

        _noAdsBundleId = settings.NoAdsBundleId;

        if (string.IsNullOrEmpty(settings.NoAdsBundleId))
        {
            throw new Exception("[NoAdsButton] You'll need to fill the 'No Ads Bundle Id' in order to use this component.");
        }

        BuyButton.onClick.AddListener(PurchaseNoAds);
        // Kept off until OnInitializeSuccess reports the store ready and the player not premium.
        BuyButton.interactable = false;

		DalmevanSauce.RegisterPurchaseDelegate(this);

		SetOpenNoAdsScreenButtonInteractable(false);

        // Restoring is offered only on iPhone builds; elsewhere the whole restore group is hidden.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            RestorePurchasesRootGameObject.SetActive(false);
        }
    }

    private void PurchaseNoAds()
    {
        // Both buttons are locked so the player can neither send a second request nor cancel while
        // it is pending; OnPurchaseFailure re-enables them for the no-ads id, while
        // OnPurchaseComplete leaves them off.
        CancelButton.interactable = false;
        BuyButton.interactable = false;

        DalmevanLog.Log(TAG, "Purchasing no ads...");

		DalmevanSauce.Purchase(_noAdsBundleId);
    }

    /// <summary>
    /// Call this method from your restore purchases button.
    ///
    /// If you're lazy enough you can set it to keep active only in Xcode builds and plug
    /// this button's onClick directly in your canvas.
    /// </summary>
	[Header("Runtime")]
	public bool IsNextPurchaseRestore = false;
	public float EditorRestorePurchasesFakeWaitTime = 2.0f;
	public void RestorePurchases()
    {
		Debug.LogWarning("EXO - RestorePurchases called");
		RestorePurchasesButton.interactable = false;
		// The flag and the blocking canvas are set before the request, so whichever callback
		// arrives next, complete or failure, clears both and re-enables the restore button.
		IsNextPurchaseRestore = true;
		DisableScreenCanvas.enabled = true;
		DalmevanSauce.RestorePurchases();
    }

	private IEnumerator EditorCRTRestorePurchases()
	{
		yield return new WaitForSeconds(EditorRestorePurchasesFakeWaitTime);

		OnPurchaseComplete(_noAdsBundleId);
	}
	#region IPurchaseDelegate

    /// <summary>
    /// Premium status decides every button: with IsPremium false, buy, open and cancel all become
    /// interactable; with true, all three stay off.
    /// </summary>
    public void OnInitializeSuccess()
    {
        DalmevanLog.Log(TAG, $"Store has been initialized, ready to purchase no-ads. Is Premium: {DalmevanPremium.IsPremium()}");

        //As soon as your store is initialized we make the screen buying button interactable
        BuyButton.interactable = !DalmevanPremium.IsPremium();
		
		bool isPremium = DalmevanPremium.IsPremium();
		Debug.LogWarning("EXO - IAP - OnInitializeSuccess - IsPremium = " + isPremium);

		SetOpenNoAdsScreenButtonInteractable(!isPremium);

		CancelButton.interactable = !isPremium;
    }

    public void OnInitializeFailure(InitializationFailureReason reason)
    {
        DalmevanLog.Log(TAG, $"Error while initializing store: {reason}");
		Debug.LogWarning("EXO - IAP - OnInitializeFailure - disabling button");
        // The buy button is left as it was, disabled since Awake.
        SetOpenNoAdsScreenButtonInteractable(false);
    }


    public void OnPurchaseComplete(string productId)
    {
		// This restore cleanup runs for any product id; premium is then granted only when the id
		// equals the no-ads id, which also closes the no-ads screen and keeps the open and buy
		// buttons disabled.
		if (IsNextPurchaseRestore)
		{
			Debug.LogWarning("Exo - ZalbeViaIAPPurchaseDelegate - On Purchase Complete - RESTORE isPremium = " + DalmevanSauce.IsPremium());
			IsNextPurchaseRestore = false;
			RestorePurchasesButton.interactable = true;
			DisableScreenCanvas.enabled=false;
		}
		Debug.LogWarning("Exo - ZalbeViaIAPPurchaseDelegate - On Purchase Complete \"" + productId + "\"");

		if (productId == _noAdsBundleId)
        {
			SetNoAdsScreenActive(false);
			SetOpenNoAdsScreenButtonInteractable(false);
			DalmevanLog.Log(TAG, "No ads purchased!");
            DalmevanPremium.EnablePremium();
            BuyButton.interactable = false;
        }
       
    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        if (productId == _noAdsBundleId)
        {
            DalmevanLog.LogW(TAG, $"Error while purchasing no-ads. Bundle id provided: {productId}, reason: {reason}");
        }

		if (IsNextPurchaseRestore)
		{
			Debug.LogWarning("Exo - ZalbeViaIAPPurchaseDelegate - On Purchase Failure - RESTORE isPremium = " + DalmevanSauce.IsPremium() + " reason = " + reason.ToString());
			IsNextPurchaseRestore = false;
			RestorePurchasesButton.interactable = true;
			DisableScreenCanvas.enabled = false;
		}
		Debug.LogWarning("Exo - ZalbeViaIAPPurchaseDelegate - On Purchase Failure \""+productId+"\" \""+reason.ToString()+"\"");
		DalmevanSettings settings = Resources.Load<DalmevanSettings>("DalmevanSettings");
		// Buttons come back only for a failed no-ads purchase, compared against the id reloaded
		// from settings, so the player can retry or cancel.
		if (settings.NoAdsBundleId == productId)
		{
			CancelButton.interactable = true;
			BuyButton.interactable = true;
		}
    }

    #endregion
}
