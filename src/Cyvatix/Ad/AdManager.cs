/*
 * Keeps one lazily created shared instance that sends ad requests, keyed by alias, to three
 * per-format managers built from a single wrapper-lists object. Initialise must run before any
 * Show, Hide or IsVideoReady call, because those calls use the managers it creates. Results from
 * the interstitial and video managers are re-raised through this class's own events, and banners
 * report nothing back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyvatix.Ad{
    public class AdManager{

        /// <summary>
        /// Both events start with an empty delegate, so raising them needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event System.Action<AdResult> OnInterstitialResult = delegate { };
        public event System.Action<AdResult> OnVideoResult = delegate { };

        public static int CONNECTION_TIMEOUT = 30;

        private InterstitialsManager _interstitialsManager;
        private VideosManager _videoManager;
        private BannersManager _bannerManager;
        /// <summary>
        /// Guards Initialise so the managers and their result subscriptions are created only once;
        /// a second call just logs a warning and keeps the first managers and wrappers.
        /// </summary>
        private bool _wasInit;

        private static AdManager _instance;

        public static AdManager Instance {
            get {
                if(_instance == null){
                    _instance = new AdManager();
                }
                return _instance;
            }
        }

        public AdManager () {
        }

        public void Initialise(AdWrappersLists wrappers){
            if(!_wasInit){
                _wasInit = true;

                List<IInterstitial> interstitials = wrappers.Interstitials;
                List<IVideo> videos = wrappers.Videos;
                List<IBanner> banners = wrappers.Banners;

                _interstitialsManager = new InterstitialsManager(interstitials);
                _videoManager = new VideosManager(videos);
                _bannerManager = new BannersManager(banners);
                // These subscriptions are the only path by which sub-manager results reach
                // OnInterstitialResult and OnVideoResult.
                _interstitialsManager.OnShowInterstitialResult+=InterstitialResult;
                _videoManager.OnShowVideoResult+=VideoResult;
            }else{
                Debug.LogWarning("[AdManager]: Попытка повторой инициализации");
            }

        }

        public void ShowInterstitial(string alias)
        {
            _interstitialsManager.ShowInterstitial(alias);
        }

        private void InterstitialResult(AdResult result)
        {
            OnInterstitialResult(result);
        }

        public void ShowVideo(string alias)
        {
            _videoManager.ShowVideo(alias);
        }

        private void VideoResult(AdResult result)
        {
            OnVideoResult(result);
        }

        public bool IsVideoReady(string alias)
        {
            return _videoManager.IsVideoReady(alias);
        }

        public void ShowBanner(string alias)
        {
            _bannerManager.ShowBanner(alias, -1);
        }

        public void HideBanner(string alias){
            _bannerManager.Hide(alias);
        }
    }
}
