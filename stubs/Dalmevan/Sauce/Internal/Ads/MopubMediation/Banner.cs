// Stand-in for the SDK's banner ad object and its MoPub implementation (BannerAd, MopubBanner):
// the banner loads at once; Show logs it and, at the next frame, raises OnAdShown with its height.
using System;

namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public abstract class BannerAd
    {
        // DalmevanAds attaches its handler before each Show; each show takes and clears the
        // handlers attached for it, so every handler runs once.
        public event Action<float> OnAdShown;

        public abstract void Show();
        public abstract void Hide();
        public abstract void Destroy();

        protected Action<float> TakeOnAdShown()
        {
            Action<float> handlers = OnAdShown;
            OnAdShown = null;
            return handlers;
        }
    }

    public class MopubBanner : BannerAd
    {
        const string TAG = "AdNetwork";
        // Height in pixels of the placeholder banner.
        const float Height = 150f;

        readonly string _adUnit;

        public MopubBanner(string adUnit)
        {
            _adUnit = adUnit;
            DalmevanLog.Log(TAG, $"Banner loaded: {_adUnit}");
        }

        public override void Show()
        {
            Action<float> onAdShown = TakeOnAdShown();
            DalmevanLog.Log(TAG, $"Banner shown: {_adUnit} (height {Height})");
            if (onAdShown != null) DalmevanSauceBehaviour.InvokeNextFrame(() => onAdShown(Height));
        }

        public override void Hide()
        {
            DalmevanLog.Log(TAG, $"Banner hidden: {_adUnit}");
        }

        public override void Destroy()
        {
            DalmevanLog.Log(TAG, $"Banner destroyed: {_adUnit}");
        }
    }
}
