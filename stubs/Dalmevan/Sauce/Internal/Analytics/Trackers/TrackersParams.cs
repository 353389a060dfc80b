// Stand-in for the SDK's analytics request body, TrackersParams: an event name and its parameters.
using System.Collections.Generic;

namespace Dalmevan.Sauce.Internal.Analytics.Trackers
{
    public class TrackersParams
    {
        public string event_name;
        public Dictionary<string, string> parameters;
    }
}
