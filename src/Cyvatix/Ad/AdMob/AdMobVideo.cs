/*
 * Drives one rewarded video ad unit through the AdMob rewarded-video object. Load sends one
 * request at a time, and Show plays the ad and turns the outcome into a ShowResult. Handlers are
 * attached only while a load or a show is running, and the close and failure handlers remove them,
 * so subscriptions do not pile up. A close also starts loading the next ad.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cyvatix.Ad.AdMob
{
    public class AdMobVideo
    {
        Action<ShowResult> _showCallback;
        /// <summary>
        /// Taken from the static Instance property, so every AdMobVideo in the program works on the
        /// same shared ad object and its events.
        /// </summary>
        RewardBasedVideoAd _ad;

        string _placement;

        bool _isLoading = false;
        // Set when the video has been watched to its end; closed before that, it is a Skip.
        bool _isRewarded = false;

        public AdMobVideo(string placement)
        {
            _placement = placement;
            _ad = RewardBasedVideoAd.Instance;
        }

        public string Placement
        {
            get
            {
                return _placement;
            }
        }

        public bool IsLoaded
        {
            get
            {
                return _ad.IsLoaded();
            }
        }

        public void Load()
        {
            // Skips the request while one is pending or an ad is ready. Both OnLoaded and
            // OnLoadingFailed clear _isLoading, so a later call can retry after a failure.
            if (_isLoading == false && IsLoaded == false)
            {
                _isLoading = true;
                _ad.OnAdLoaded += OnLoaded;
                _ad.OnAdFailedToLoad += OnLoadingFailed;
                AdRequest request = new AdRequest.Builder().Build();
                _ad.LoadAd(request, _placement);
            }
        }

        public void Show(Action<ShowResult> callback)
        {
            _showCallback = callback;
            // Reset on each show so that a reward from an earlier video cannot turn this one into
            // Success.
            _isRewarded = false;
            // Detached first, so a second Show before the close does not attach them twice.
            _ad.OnAdClosed -= OnShowed;
            _ad.OnAdFailedToLoad -= OnShowingFailed;
            _ad.OnAdRewarded -= OnRewarded;
            _ad.OnAdClosed += OnShowed;
            _ad.OnAdRewarded += OnRewarded;
            _ad.OnAdFailedToLoad += OnShowingFailed;
            _ad.Show();
        }

        void OnLoadingFailed(object sender, AdFailedToLoadEventArgs e)
        {
            this._isLoading = false;
            _ad.OnAdLoaded -= OnLoaded;
            _ad.OnAdFailedToLoad -= OnLoadingFailed;
            Debug.LogWarningFormat("[AdMobVideo]: Ошибка загрузки. Ошибка: {0}. Placement: {1} ",
                e.Message, _placement);
        }

        void OnLoaded(object sender, EventArgs e)
        {
            this._isLoading = false;
            _ad.OnAdLoaded -= OnLoaded;
            _ad.OnAdFailedToLoad -= OnLoadingFailed;
        }

        void OnRewarded(object sender, Reward e)
        {
            _isRewarded = true;
        }

        void OnShowingFailed(object sender, AdFailedToLoadEventArgs e)
        {
            _ad.OnAdClosed -= OnShowed;
            _ad.OnAdFailedToLoad -= OnShowingFailed;
            _ad.OnAdRewarded -= OnRewarded;
            Debug.LogWarningFormat("[AdMobVideo]: Ошибка показа. Ошибка: {0}. Placement: {1} ",
                e.Message, _placement);
            OnCallback(ShowResult.Fail);
        }

        void OnShowed(object sender, EventArgs e)
        {
            _ad.OnAdClosed -= OnShowed;
            _ad.OnAdFailedToLoad -= OnShowingFailed;
            _ad.OnAdRewarded -= OnRewarded;
            // Handlers are detached before Load, so the next ad is already being requested when
            // the caller's callback runs. For example, a video closed after OnRewarded fired
            // reports Success with a fresh load under way.
            Load();
            OnCallback(_isRewarded ? ShowResult.Success : ShowResult.Skip);
        }

        void OnCallback(ShowResult result)
        {
            // Copied and cleared before invoking, so the callback of one Show is used once, even
            // if that callback starts another Show.
            var callback = this._showCallback;
            this._showCallback = null;
            callback(result);
        }

    }
}
