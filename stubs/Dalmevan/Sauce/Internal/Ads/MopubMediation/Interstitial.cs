// Stand-in for the SDK's interstitial ad object and its MoPub implementation (InterstitialAd,
// MopubInterstitial): the ad loads at once; Show logs it, and the ad is closed at the next frame,
// which raises OnComplete.
using System;

namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public abstract class InterstitialAd
    {
        // DalmevanAds attaches its handlers before each Show; each show takes and clears the
        // handlers attached for it, so every handler runs once.
        public event Action OnComplete;

        public abstract bool IsLoaded();
        public abstract void Show();
        public abstract void Destroy();

        protected Action TakeOnComplete()
        {
            Action handlers = OnComplete;
            OnComplete = null;
            return handlers;
        }
    }

    public class MopubInterstitial : InterstitialAd
    {
        const string TAG = "AdNetwork";

        readonly string _adUnit;
        // With autoReload the next ad is loaded as soon as one is shown.
        readonly bool _autoReload;
        bool _loaded;

        public MopubInterstitial(string adUnit, bool autoReload)
        {
            _adUnit = adUnit;
            _autoReload = autoReload;
            _loaded = true;
            DalmevanLog.Log(TAG, $"Interstitial loaded: {_adUnit}");
        }

        public override bool IsLoaded()
        {
            return _loaded;
        }

        public override void Show()
        {
            Action onComplete = TakeOnComplete();
            DalmevanLog.Log(TAG, $"Interstitial shown: {_adUnit}");
            _loaded = _autoReload;
            DalmevanSauceBehaviour.InvokeNextFrame(() =>
            {
                DalmevanLog.Log(TAG, $"Interstitial closed: {_adUnit}");
                if (onComplete != null) onComplete();
            });
        }

        public override void Destroy()
        {
            _loaded = false;
            DalmevanLog.Log(TAG, $"Interstitial destroyed: {_adUnit}");
        }
    }
}
