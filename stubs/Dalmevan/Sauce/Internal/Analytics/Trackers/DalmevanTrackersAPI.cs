// Stand-in for the SDK's analytics server client, DalmevanTrackersAPI: there is no server, so each
// event it would send is logged on one line, e.g. "[DalmevanTrackersAPI] Tracker event: Start {Level_id=1}".
using System;
using System.Linq;

namespace Dalmevan.Sauce.Internal.Analytics.Trackers
{
    public static class DalmevanTrackersAPI
    {
        const string TAG = "DalmevanTrackersAPI";

        // crossPromo selects the cross-promotion endpoint; the log line says which one.
        public static void Track(TrackersParams trackersParams, Action onSuccess, Action<string> onFailure, bool crossPromo)
        {
            string parameters = trackersParams.parameters == null
                ? ""
                : string.Join(", ", trackersParams.parameters.Select(pair => pair.Key + "=" + pair.Value));
            string kind = crossPromo ? "Cross-promo tracker event" : "Tracker event";
            DalmevanLog.Log(TAG, $"{kind}: {trackersParams.event_name} {{{parameters}}}");
            if (onSuccess != null) onSuccess();
        }
    }
}
