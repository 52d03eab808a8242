/*
 * Handles one Appnext interstitial placement: Load requests an ad one request at a time, and Show
 * displays it and reports a single ShowResult through the stored callback. Load and Show listen on
 * the same error delegate with different handlers, and each handler detaches its own pair once it
 * fires. Closing the ad always counts as Success and triggers the next load.
 */
using System;
using appnext;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cyvatix.Ad.Appnext
{
    class AppnextInterstitial
    {
        Interstitial _ad;
        Action<ShowResult> _showCallback;

        string _placement;

        bool _isLoading = false;

        public AppnextInterstitial(string placement)
        {
            _placement = placement;
            _ad = new Interstitial(placement);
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
               return _ad.isAdLoaded();
            }
        }

        public void Load()
        {
            // No request is made while one is pending or an ad is ready. Both load handlers clear
            // _isLoading, so a failed load can be retried.
            if (_isLoading == false && IsLoaded == false)
            {
                _isLoading = true;
                _ad.onAdLoadedDelegate += OnLoaded;
                _ad.onAdErrorDelegate += OnLoadingError;
                _ad.loadAd();
            }
        }

        public void Show(Action<ShowResult> callback)
        {
            _showCallback = callback;
            // Removing before adding keeps one subscription per handler if Show is called again
            // before the ad closes.
            _ad.onAdClosedDelegate -= OnShowed;
            _ad.onAdErrorDelegate -= OnShowingError;
            _ad.onAdClosedDelegate += OnShowed;
            _ad.onAdErrorDelegate += OnShowingError;
            _ad.showAd();
        }

        void OnLoadingError(appnext.Ad ad, string error)
        {
            this._isLoading = false;
            _ad.onAdLoadedDelegate -= OnLoaded;
            _ad.onAdErrorDelegate -= OnLoadingError;
            Debug.LogWarningFormat("[Appnext]: Ошибка загрузки. Ошибка: {0}. Placement: {1} ",
                error, _placement);
        }

        void OnLoaded(appnext.Ad ad)
        {
            this._isLoading = false;
            _ad.onAdLoadedDelegate -= OnLoaded;
            _ad.onAdErrorDelegate -= OnLoadingError;
        }

        void OnShowingError(appnext.Ad ad, string error)
        {
            _ad.onAdClosedDelegate -= OnShowed;
            _ad.onAdErrorDelegate -= OnShowingError;
            Debug.LogWarningFormat("[Appnext]: Ошибка показа. Ошибка: {0}. Placement: {1} ",
                error, _placement);
            OnCallback(ShowResult.Fail);
        }

        void OnShowed(appnext.Ad ad)
        {
            _ad.onAdClosedDelegate -= OnShowed;
            _ad.onAdErrorDelegate -= OnShowingError;
            Load();
            OnCallback(ShowResult.Success);
        }

        void OnCallback(ShowResult result)
        {
            // Copied and cleared before invoking, so a callback that starts another Show does not
            // have its new callback wiped.
            var callback = this._showCallback;
            this._showCallback = null;
            callback(result);
        }
    }
}
