// Stand-in for the Google Mobile Ads (AdMob) SDK: the one rewarded video object of the app.
using System;

namespace GoogleMobileAds.Api
{
    // What a video watched to its end grants; the callers only wait for it.
    public class Reward : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        // Set only by a test: the player closes each video before its end, so no reward is granted.
        public static bool CloseBeforeEnd;

        private static RewardBasedVideoAd s_instance;
        private string _adUnitId;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            UnityEngine.Frames.Resetting += () => { s_instance = null; CloseBeforeEnd = false; };
        }

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return s_instance ?? (s_instance = new RewardBasedVideoAd()); }
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            MobileAds.Answer(() => { _loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        // The loaded video is used up by its show; one frame later it has played to its end and
        // granted its reward, unless the player closed it before, and it is closed.
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            UnityEngine.Debug.LogFormat("[AdMob] rewarded video {0} shown", _adUnitId);
            bool closedBeforeEnd = CloseBeforeEnd;
            UnityEngine.Frames.Later(() =>
            {
                if (!closedBeforeEnd) OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
