// Stand-in for the Google Mobile Ads (AdMob) SDK: an interstitial ad unit.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Answer(() => { _loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        // A loaded ad is used up by its show, which is closed one frame later.
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            UnityEngine.Debug.LogFormat("[AdMob] interstitial {0} shown", _adUnitId);
            UnityEngine.Frames.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
