// Stand-in for the Google Mobile Ads (AdMob) SDK: the one rewarded video object of the app.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd s_instance;
        private string _adUnitId;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        static RewardBasedVideoAd()
        {
            UnityEngine.Frames.Resetting += () => s_instance = null;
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

        // The loaded video is used up by its show, which is closed one frame later.
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            UnityEngine.Debug.LogFormat("[AdMob] rewarded video {0} shown", _adUnitId);
            UnityEngine.Frames.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
