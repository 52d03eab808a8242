/*
 * Handles one Chartboost rewarded-video location through the SDK's static API. The cache, fail,
 * complete and dismiss events are static and fire for every location, so each handler first checks
 * that the location is its own and ignores the others. Load caches an ad one request at a time.
 * Show plays it: completion reports Success and caches the next ad, while a dismissal without
 * completion reports Skip.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cyvatix.Ad.ChartboostAd
{
    public class ChartboostVideo
    {
        Action<ShowResult> _showCallback;
        ChartboostSDK.CBLocation _placement;

        bool _isLoading = false;

        public ChartboostVideo(ChartboostSDK.CBLocation placement)
        {
            _placement = placement;
        }

        public ChartboostSDK.CBLocation Placement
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
                // Asks the SDK whether a rewarded video is cached for this location.
                return ChartboostSDK.Chartboost.hasRewardedVideo(this.Placement);
            }

        }

        public void Load()
        {
            // No request is made while one is pending or a video is cached. Both load handlers
            // reset _isLoading for their own location, so a failed cache can be retried.
            if (_isLoading == false && IsLoaded == false)
            {
                _isLoading = true;
                ChartboostSDK.Chartboost.didCacheRewardedVideo += OnLoaded;
                ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += OnLoadingFail;
                ChartboostSDK.Chartboost.cacheRewardedVideo(this.Placement);
            }
        }

        public void Show(Action<ShowResult> callback)
        {
            // Removing before adding keeps a single subscription per handler on these static
            // events across repeated Show calls.
            ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnComplete;
            ChartboostSDK.Chartboost.didDismissRewardedVideo -= OnDissmiss;
            ChartboostSDK.Chartboost.didCompleteRewardedVideo += OnComplete;
            ChartboostSDK.Chartboost.didDismissRewardedVideo += OnDissmiss;
            // Set before showRewardedVideo so that the callback is in place before any event
            // reports.
            _showCallback = callback;
            ChartboostSDK.Chartboost.showRewardedVideo(this.Placement);
        }

        void OnLoadingFail(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
        {
            if (this.Placement == location)
            {
                this._isLoading = false;
                ChartboostSDK.Chartboost.didCacheRewardedVideo -= OnLoaded;
                ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= OnLoadingFail;
                Debug.LogWarningFormat("[Chartboost]: Ошибка загрузки. Ошибка: {0}. Placement: {1} ",
                    error.ToString(), _placement);
            }
        }

        void OnLoaded(ChartboostSDK.CBLocation location)
        {
            if (this.Placement == location)
            {
                this._isLoading = false;
                ChartboostSDK.Chartboost.didCacheRewardedVideo -= OnLoaded;
                ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= OnLoadingFail;
            }
        }

        void OnDissmiss(ChartboostSDK.CBLocation location)
        {
            if (this.Placement == location)
            {
                ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnComplete;
                ChartboostSDK.Chartboost.didDismissRewardedVideo -= OnDissmiss;
                OnCallback(ShowResult.Skip);
            }
        }

        void OnComplete(ChartboostSDK.CBLocation location, int value)
        {
            if (this.Placement == location)
            {
                // Both show handlers are detached here, so a dismiss event arriving after
                // completion is not also reported as a Skip.
                ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnComplete;
                ChartboostSDK.Chartboost.didDismissRewardedVideo -= OnDissmiss;
                Load();
                OnCallback(ShowResult.Success);
            }
        }

        void OnCallback(ShowResult result)
        {
            // Cleared before invoking, so a callback that calls Show again keeps its new callback.
            var callback = this._showCallback;
            this._showCallback = null;
            callback(result);
        }
    }
}
