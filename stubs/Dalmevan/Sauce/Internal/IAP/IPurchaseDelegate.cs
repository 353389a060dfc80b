// Stand-in for the SDK's purchase callbacks interface, IPurchaseDelegate: the store's answers to
// the game's purchase delegate.
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    public interface IPurchaseDelegate
    {
        void OnInitializeSuccess();
        void OnInitializeFailure(InitializationFailureReason reason);
        void OnPurchaseComplete(string productId);
        void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
    }
}
