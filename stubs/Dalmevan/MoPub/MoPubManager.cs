// Stand-in for the MoPub ad network plug-in's MoPubManager: the event by which the network reports
// that its SDK is initialized.
using System;

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;

    internal static void RaiseSdkInitialized(string adUnitId)
    {
        if (OnSdkInitializedEvent != null) OnSdkInitializedEvent(adUnitId);
    }

    // A new play session starts with no listener (DalmevanSauce's start-up).
    internal static void ClearHandlers()
    {
        OnSdkInitializedEvent = null;
    }
}
