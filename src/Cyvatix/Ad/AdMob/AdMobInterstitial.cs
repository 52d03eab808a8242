/*
 * Wraps one AdMob interstitial unit. Load runs one request at a time. Show plays the ad and waits
 * for it to close, then reports Success through a one-shot callback and starts loading the next
 * ad. A failure event raised during the show reports Fail instead. Load handlers and show handlers
 * are each attached only for their own phase and detached when it ends.
 */
using System;
using UnityEngine;

using GoogleMobileAds.Api;

namespace Cyvatix.Ad.AdMob
{
    public class AdMobInterstitial
    {
        private InterstitialAd _ad;
        private Action<ShowResult> _showCallback;
        private string _placement;

        private bool _isLoading;

        public AdMobInterstitial(string placement)
        {
            _placement = placement;
            // One ad object per placement is kept for this instance's lifetime, and each Load
            // reuses it.
            _ad = new InterstitialAd(placement);
        }

        public string Placement { get { return _placement; } }

        /// <summary>
        /// Asks the SDK object directly; only the loading state is tracked here.
        /// </summary>
        public bool IsLoaded { get { return _ad.IsLoaded(); } }

        public void Load()
        {
            // Skipped while a request is pending or an ad is ready, so extra Load calls do
            // nothing.
            if(!_isLoading && !IsLoaded)
            {
                _isLoading = true;

                _ad.OnAdLoaded += OnLoaded;
                _ad.OnAdFailedToLoad += OnLoadingFailed;

                AdRequest request = new AdRequest.Builder().Build();
                _ad.LoadAd(request);
            }
        }

        public void Show(Action<ShowResult> callback)
        {
            _showCallback = callback;

            // Detached first, so a second Show before the close does not attach them twice.
            _ad.OnAdClosed -= OnShowed;
            // During a show, the load-failure event counts as a show failure.
            _ad.OnAdFailedToLoad -= OnShowingFailed;
            _ad.OnAdClosed += OnShowed;
            _ad.OnAdFailedToLoad += OnShowingFailed;

            _ad.Show();
        }

        private void OnLoadingFailed(object sender, AdFailedToLoadEventArgs e)
        {
            _isLoading = false;

            _ad.OnAdLoaded -= OnLoaded;
            _ad.OnAdFailedToLoad -= OnLoadingFailed;

            // A failed load only logs and clears the flag. Nothing is reported to callers, and the
            // next Load tries again.
            Debug.LogWarningFormat("[Appnext]: Ошибка загрузки. Ошибка: {0}. Placement: {1} ", e.Message, _placement);
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            _isLoading = false;

            _ad.OnAdLoaded -= OnLoaded;
            _ad.OnAdFailedToLoad -= OnLoadingFailed;
        }

        private void OnShowingFailed(object sender, AdFailedToLoadEventArgs e)
        {
            _ad.OnAdClosed -= OnShowed;
            _ad.OnAdFailedToLoad -= OnShowingFailed;

            Debug.LogWarningFormat("[Appnext]: Ошибка показа. Ошибка: {0}. Placement: {1} ", e.Message, _placement);
            OnCallback(ShowResult.Fail);
        }

        private void OnShowed(object sender, EventArgs e)
        {
            _ad.OnAdClosed -= OnShowed;
            _ad.OnAdFailedToLoad -= OnShowingFailed;

            // Reloading right after the close gets the next ad ready for a later Show.
            Load();
            OnCallback(ShowResult.Success);
        }

        private void OnCallback(ShowResult result)
        {
            Action<ShowResult> callback = _showCallback;
            _showCallback = null;

            callback.Invoke(result);
        }
    }
}
