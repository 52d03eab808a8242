/*
 * Routes AdMob interstitials, banners and rewarded videos by alias. The constructor turns the
 * settings lists into three alias-keyed dictionaries, reusing one wrapper when several aliases
 * name the same ad unit, and can then preload interstitials and videos. ShowInterstitial and
 * ShowVideo only play an ad that is already loaded; otherwise they start a load and return false
 * so the caller can retry. Interstitial and video outcomes are raised through the two events with
 * the alias attached, while banner outcomes go straight to the callback the caller passes in.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace Cyvatix.Ad.AdMob
{
    public class AdMobWrapper : AdWrapper, IInterstitial, IBanner, IVideo
    {
        Dictionary<string, AdMobInterstitial> _interstitials;
        Dictionary<string, AdMobBanner> _banners;
        Dictionary<string, AdMobVideo> _videos;

        /// <summary>
        /// Initialised with an empty handler so that Invoke works when no one has subscribed.
        /// </summary>
        public event Action<AdResult> OnInterstitialShowResult = (AdResult a) => { };
        public event Action<AdResult> OnVideoShowResult = (AdResult a) => { };

        public AdMobWrapper(AdMobSettings settings, bool withPreload)
        {
            List<AdMobSettings.Interstitial> interstitials = settings.Interstitials;
            List<AdMobSettings.Banner> banners = settings.Banners;
            List<AdMobSettings.Video> videos = settings.Videos;

            // Each Initialise call creates its own dictionary before searching it, so these calls
            // must run before Preload or any public method.
            InitialiseInterstitial(interstitials);
            InitialiseBanners(banners);
            InitialiseVideos(videos);

            if (withPreload)
                Preload();
        }

        void InitialiseInterstitial(List<AdMobSettings.Interstitial> ads)
        {
            _interstitials = new Dictionary<string, AdMobInterstitial>();

            foreach (var ad in ads)
            {
                string alias = ad.Alias;
                string adUnitID = ad.AdUnitID;

                // Aliases that share an ad unit get the same AdMobInterstitial. With aliases "a"
                // and "b" both on unit X, "a" creates the wrapper and "b" finds it here.
                var wrapper = FindInterstitialWrapper(adUnitID);

                if (wrapper == null)
                    wrapper = new AdMobInterstitial(adUnitID);

                // A repeated alias keeps its first entry and logs a warning; any wrapper created
                // for the repeat is dropped.
                if (!_interstitials.ContainsKey(alias))
                {
                    _interstitials.Add(alias, wrapper);
                }
                else
                {
                    Debug.LogWarning("[AdMobWrapper]: попытка добавить уже настроенный полноэкранный alias: " + alias);
                }
            }
        }

        void InitialiseBanners(List<AdMobSettings.Banner> banners)
        {
            _banners = new Dictionary<string, AdMobBanner>();

            foreach (var ad in banners)
            {
                string alias = ad.Alias;
                string adUnitID = ad.AdUnitID;

                var wrapper = FindBannerWrapper(adUnitID);

                if (wrapper == null)
                    wrapper = new AdMobBanner(ad);

                if (!_banners.ContainsKey(alias))
                {
                    _banners.Add(alias, wrapper);
                }
                else
                {
                    Debug.LogWarning("[AdMobWrapper]: попытка добавить уже настроенный баннер alias: " + alias);
                }
            }
        }

        void InitialiseVideos(List<AdMobSettings.Video> videos)
        {
            _videos = new Dictionary<string, AdMobVideo>();

            foreach (var ad in videos)
            {
                string alias = ad.Alias;
                // Video settings call their ad unit Placement, and it is matched against
                // AdMobVideo.Placement for reuse.
                string adUnitID = ad.Placement;

                var wrapper = FindVideoWrapper(adUnitID);

                if (wrapper == null)
                    wrapper = new AdMobVideo(adUnitID);

                if (!_videos.ContainsKey(alias))
                {
                    _videos.Add(alias, wrapper);
                }
                else
                {
                    Debug.LogWarning("[AdMobWrapper]: попытка добавить уже настроенный видео alias: " + alias);
                }
            }
        }

        /// <summary>
        /// Banners are not requested here.
        /// </summary>
        void Preload()
        {
            foreach (var inter in _interstitials)
            {
                inter.Value.Load();
            }
            foreach (var video in _videos)
            {
                video.Value.Load();
            }
        }

        #region Interstitial
        public bool ShowInterstitial(string alias)
        {
            AdMobInterstitial wrapper;

            if (_interstitials.TryGetValue(alias, out wrapper))
            {
                // Returns true only when an ad was ready and Show was called. An unknown alias
                // returns false without loading, and a known but unready alias starts Load and
                // returns false.
                if (wrapper.IsLoaded)
                {
                    // The lambda captures the alias so that OnInterstitialShowResult reports which
                    // alias the result belongs to.
                    wrapper.Show(x => OnShowResult(alias, x));
                    return true;
                }

                wrapper.Load();
            }

            return false;
        }

        public string[] GetInterstitialAliases()
        {
            if (_interstitials != null && _interstitials.Count > 0)
            {
                var keys = _interstitials.Keys;

                return keys.ToArray();
            }

            // Returns an empty array, never null, when no aliases are configured.
            return new string[0];
        }

        /// <summary>
        /// Linear scan over the wrappers added so far, comparing Placement; returns the first
        /// match, or null if there is none.
        /// </summary>
        AdMobInterstitial FindInterstitialWrapper(string placement)
        {
            AdMobInterstitial result = null;

            foreach (var ad in _interstitials)
            {
                result = ad.Value;

                if (result.Placement == placement)
                {
                    return result;
                }
            }

            return null;
        }

        void OnShowResult(string alias, ShowResult result)
        {
            OnInterstitialShowResult.Invoke(new AdResult(alias, result));
        }
        #endregion

        #region Banner
        public bool IsShowed(string alias)
        {
            AdMobBanner wrapper;

            if (_banners.TryGetValue(alias, out wrapper))
            {
                return wrapper.IsShowed;
            }

            return false;
        }

        public bool ShowBanner(string alias, Action<ShowResult> resultCallback)
        {
            AdMobBanner wrapper;

            if (_banners.TryGetValue(alias, out wrapper))
            {
                wrapper.Show(resultCallback);
            }

            // TryGetValue leaves wrapper null for an unknown alias, so this reports whether the
            // alias exists, not whether the banner appeared. The banner's outcome comes through
            // resultCallback.
            return wrapper != null;
        }

        public void HideBanner(string alias)
        {
            AdMobBanner wrapper;

            // An unknown alias is ignored.
            if (_banners.TryGetValue(alias, out wrapper))
            {
                wrapper.Hide();
            }
        }

        public string[] GetBannerAliases()
        {
            if (_banners != null && _banners.Count > 0)
            {
                var keys = _banners.Keys;

                return keys.ToArray();
            }

            return new string[0];
        }

        AdMobBanner FindBannerWrapper(string placement)
        {
            AdMobBanner result = null;

            foreach (var ad in _banners)
            {
                result = ad.Value;

                if (result.Placement == placement)
                {
                    return result;
                }
            }

            return null;
        }
        #endregion

        #region Video
        public bool ShowVideo(string alias)
        {
            AdMobVideo wrapper;

            if (_videos.TryGetValue(alias, out wrapper))
            {
                if (wrapper.IsLoaded)
                {
                    // Same flow as ShowInterstitial. Results go to OnVideoShowResult tagged with
                    // the alias, as Success, Skip or Fail from AdMobVideo.
                    wrapper.Show(x => VideoShowResult(alias, x));
                    return true;
                }

                wrapper.Load();
            }

            return false;
        }

        public string[] GetVideoAliases()
        {
            if (_videos != null && _videos.Count > 0)
            {
                var keys = _videos.Keys;

                return keys.ToArray();
            }

            return new string[0];
        }

        AdMobVideo FindVideoWrapper(string placement)
        {
            AdMobVideo result = null;

            foreach (var ad in _videos)
            {
                result = ad.Value;

                if (result.Placement == placement)
                {
                    return result;
                }
            }

            return null;
        }

        void VideoShowResult(string alias, ShowResult result)
        {
            OnVideoShowResult.Invoke(new AdResult(alias, result));
        }

        /// <summary>
        /// Lets callers check readiness before ShowVideo. Returns false for an unknown alias as
        /// well as for one still loading.
        /// </summary>
        public bool IsLoaded(string alias)
        {
            AdMobVideo wrapper;

            if (_videos.TryGetValue(alias, out wrapper))
            {
                return wrapper.IsLoaded;
            }

            return false;
        }
        #endregion
    }
}
