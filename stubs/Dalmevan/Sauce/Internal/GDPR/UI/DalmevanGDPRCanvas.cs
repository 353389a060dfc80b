// Stand-in for the SDK's consent screen canvas, DalmevanGDPRCanvas: IsInitialized is true once the
// SDK's start-up has run and the consent screens can be shown.
namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public static class DalmevanGDPRCanvas
    {
        public static bool IsInitialized { get; internal set; }
    }
}
