/*
 * Wraps one AdColony zone's interstitial. Load requests an ad, the request callbacks store it, and
 * Show plays it and reports Success through a one-shot callback once the ad closes. The SDK events
 * are static and shared by every instance, so each handler compares the zone ID and ignores other
 * zones. Handlers attach before a request and detach on the matching answer, so an instance
 * listens only while it waits.
 */
using System;

using UnityEngine;

using AdColony;

namespace Cyvatix.Ad.AdColony
{
    public class AdColonyVideo
    {
        private InterstitialAd _ad;
        private Action<ShowResult> _showCallback;

        private string _zoneId;

        /// <summary>
        /// Set while a request is in flight, so a repeated Load does not request twice.
        /// </summary>
        private bool _isLoading;

        public AdColonyVideo(string placement)
        {
            _zoneId = placement;
        }

        public string ZoneID { get { return _zoneId; } }
        public bool IsLoaded 
        { 
            get 
            {
                // An ad the SDK marks as expired counts as not loaded, so Load will request a
                // fresh one.
                return _ad != null && !_ad.Expired;
            }
        }

        public void Load()
        {
            if(!_isLoading && !IsLoaded)
            {
                _isLoading = true;

                Ads.OnRequestInterstitial += OnRequestInterstitial;
    		    Ads.OnRequestInterstitialFailedWithZone += OnRequestFailed;
    
    		    AdOptions options = new AdOptions
    		    {
    			    ShowPrePopup = false,
    			    ShowPostPopup = false,
    		    };
    
    		    Ads.RequestInterstitialAd(_zoneId, options);
            }
        }

        private void OnRequestFailed(string zoneId)
        {
            // Failures for other zones come through the same static event and are skipped.
            if(zoneId.Equals(_zoneId))
            {
                _ad = null;
                _isLoading = false;

                Ads.OnRequestInterstitial -= OnRequestInterstitial;
                Ads.OnRequestInterstitialFailedWithZone -= OnRequestFailed;

                Debug.LogWarning("[AdColony]: Ошибка загрузки видео для ZoneId: " + _zoneId);
            }
        }

        private void OnRequestInterstitial(InterstitialAd ad)
        {
            if(ad.ZoneId.Equals(_zoneId))
            {
                _ad = ad;
                _isLoading = false;

                Ads.OnRequestInterstitial -= OnRequestInterstitial;
    		    Ads.OnRequestInterstitialFailedWithZone -= OnRequestFailed;
            }
        }

        public void Show(Action<ShowResult> callback)
		{
            _showCallback = callback;

            // Detaching first keeps a repeated Show from attaching the close handler twice.
            Ads.OnClosed -= OnComplete;
            Ads.OnClosed += OnComplete;
            Ads.ShowAd(_ad);
            // A shown ad is spent, so the next Show needs a new load.
            _ad = null;
		}

        private void OnComplete(InterstitialAd ad)
        {
            if(ad.ZoneId.Equals(_zoneId))
            {
                Ads.OnClosed -= OnComplete;
                OnCallback(ShowResult.Success);
            }
        }

        /// <summary>
        /// The stored callback is cleared before it runs, so each show reports once, and a Show
        /// made inside the callback keeps its new callback.
        /// </summary>
        private void OnCallback(ShowResult result)
        {
            Action<ShowResult> callback = _showCallback;
            _showCallback = null;

            callback.Invoke(result);
        }
    }
}
