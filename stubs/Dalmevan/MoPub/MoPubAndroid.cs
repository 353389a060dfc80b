// Stand-in for the MoPub ad network plug-in's Android entry point, MoPubAndroid: InitializeSdk
// logs the configuration and reports the SDK initialized at the next frame (a device answers
// later too); PartnerApi passes the consent on, which is only logged here.
using System.Linq;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal;

public static class MoPubAndroid
{
    const string TAG = "AdNetwork";

    public static void InitializeSdk(MoPubBase.SdkConfiguration config)
    {
        string networks = config.MediatedNetworks == null ? "" : string.Join(", ", config.MediatedNetworks.Select(network => network.GetType().Name));
        DalmevanLog.Log(TAG, $"Initializing SDK: ad unit {config.AdUnitId}, log level {config.LogLevel}, networks {networks}");
        string adUnitId = config.AdUnitId;
        DalmevanSauceBehaviour.InvokeNextFrame(() =>
        {
            DalmevanLog.Log(TAG, "SDK initialized");
            MoPubManager.RaiseSdkInitialized(adUnitId);
        });
    }

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            DalmevanLog.Log(TAG, "Consent granted");
        }

        public static void RevokeConsent()
        {
            DalmevanLog.Log(TAG, "Consent revoked");
        }
    }
}
