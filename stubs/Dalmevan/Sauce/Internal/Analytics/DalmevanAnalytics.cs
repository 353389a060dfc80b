// Stand-in for the SDK's analytics module, DalmevanAnalytics: the ad events that DalmevanAds
// reports go to the SDK's own trackers.
using Dalmevan.Sauce.Internal.Analytics.Trackers;

namespace Dalmevan.Sauce.Internal.Analytics
{
    public static class DalmevanAnalytics
    {
        public static void OnFsShown()
        {
            DalmevanTrackers.TrackFsShown();
        }

        public static void OnRvShown()
        {
            DalmevanTrackers.TrackRvShown();
        }
    }
}
