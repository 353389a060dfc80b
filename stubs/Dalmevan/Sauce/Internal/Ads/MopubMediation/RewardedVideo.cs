// Stand-in for the SDK's rewarded video ad object and its MoPub implementation (RewardedVideoAd,
// MopubRewardedVideo): the video loads at once; Show logs it, and at the next frame it has been
// watched to the end, which raises OnComplete(true).
using System;

namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public abstract class RewardedVideoAd
    {
        // DalmevanAds attaches its handlers before each Show; each show takes and clears the
        // handlers attached for it, so every handler runs once.
        public event Action<bool> OnComplete;

        public abstract bool IsLoaded();
        public abstract void Show();
        public abstract void Destroy();

        protected Action<bool> TakeOnComplete()
        {
            Action<bool> handlers = OnComplete;
            OnComplete = null;
            return handlers;
        }
    }

    public class MopubRewardedVideo : RewardedVideoAd
    {
        const string TAG = "AdNetwork";

        readonly string _adUnit;
        // With autoReload the next video is loaded as soon as one is shown.
        readonly bool _autoReload;
        bool _loaded;

        public MopubRewardedVideo(string adUnit, bool autoReload)
        {
            _adUnit = adUnit;
            _autoReload = autoReload;
            _loaded = true;
            DalmevanLog.Log(TAG, $"Rewarded video loaded: {_adUnit}");
        }

        public override bool IsLoaded()
        {
            return _loaded;
        }

        public override void Show()
        {
            Action<bool> onComplete = TakeOnComplete();
            DalmevanLog.Log(TAG, $"Rewarded video shown: {_adUnit}");
            _loaded = _autoReload;
            DalmevanSauceBehaviour.InvokeNextFrame(() =>
            {
                DalmevanLog.Log(TAG, $"Rewarded video watched to the end: {_adUnit}");
                if (onComplete != null) onComplete(true);
            });
        }

        public override void Destroy()
        {
            _loaded = false;
            DalmevanLog.Log(TAG, $"Rewarded video destroyed: {_adUnit}");
        }
    }
}
