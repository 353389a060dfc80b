// Stand-in for the SDK's in-app purchase module and the billing service behind it, DalmevanIAP:
// the store initializes, but nothing can be paid: every purchase fails and a restore finds
// nothing. Answers arrive at the next frame, as a store's do. There is no subscription store.
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    public static class DalmevanIAP
    {
        const string TAG = "DalmevanIAP";

        static IPurchaseDelegate _purchaseDelegate;

        public static bool IsSubscribed()
        {
            return false;
        }

        internal static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
        {
            _purchaseDelegate = purchaseDelegate;
            DalmevanLog.Log(TAG, "Initializing store");
            Answer(purchaseDelegate, () =>
            {
                DalmevanLog.Log(TAG, "Store initialized");
                purchaseDelegate.OnInitializeSuccess();
            });
        }

        internal static void Purchase(string productId)
        {
            DalmevanLog.Log(TAG, $"Purchasing {productId}: billing unavailable, not paid");
            IPurchaseDelegate purchaseDelegate = _purchaseDelegate;
            Answer(purchaseDelegate, () => purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PurchasingUnavailable));
        }

        internal static void RestorePurchases()
        {
            DalmevanLog.Log(TAG, "Restoring purchases: nothing to restore");
            IPurchaseDelegate purchaseDelegate = _purchaseDelegate;
            DalmevanSettings settings = DalmevanSettings.Load();
            string noAdsBundleId = settings != null ? settings.NoAdsBundleId : null;
            Answer(purchaseDelegate, () => purchaseDelegate.OnPurchaseFailure(noAdsBundleId, PurchaseFailureReason.PurchasingUnavailable));
        }

        // Answers the delegate at the next frame, unless there is none or its object was destroyed.
        static void Answer(IPurchaseDelegate purchaseDelegate, System.Action answer)
        {
            if (purchaseDelegate == null)
            {
                DalmevanLog.LogW(TAG, "No purchase delegate registered");
                return;
            }
            DalmevanSauceBehaviour.InvokeNextFrame(() =>
            {
                if (purchaseDelegate is UnityEngine.Object unityObject && unityObject == null)
                {
                    return;
                }
                answer();
            });
        }
    }
}
