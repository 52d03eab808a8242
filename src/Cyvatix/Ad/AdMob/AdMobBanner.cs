/*
 * Drives one AdMob banner view built from a settings entry. Show displays the banner when it is
 * loaded, or starts a load whose success handler calls Show again with the same callback. The
 * callback gets Success once the banner is on screen, or Fail if loading fails. Hide only hides
 * the view, so a later Show redisplays the loaded banner without another request.
 */
using System;
using UnityEngine;

using GoogleMobileAds.Api;

namespace Cyvatix.Ad.AdMob
{
    public class AdMobBanner
    {
        private bool _isShowed;
        private bool _isLoading;
        private bool _isLoaded;

        private BannerView _banner;

        private AdMobSettings.Banner _settings;

        private Action<ShowResult> _callback;
        
        public AdMobBanner(AdMobSettings.Banner settings)
        {
            _settings = settings;

            // The view is created once here from the unit ID, size and position; every later load
            // and show reuses it.
            AdSize size = ConvertBannerSize(_settings.Size);
            AdPosition position = ConvertBannerPosition(_settings.Layout);
            _banner = new BannerView(Placement, size, position);
        }

        public string Placement
        {
            get
            {
                return _settings.AdUnitID;
            }
        }

        public bool IsShowed
        {
            get
            {
                // A banner that is still loading also counts as shown, so callers checking this do
                // not start a second show for it.
                return _isShowed || _isLoading;
            }
        }

        private void Load()
        {
            // The load handlers are attached per request and removed by whichever of the two fires
            // first.
            if(!_isLoading)
            {
                _isLoading = true;

                _banner.OnAdLoaded += OnAdLoaded;
                _banner.OnAdFailedToLoad += OnAdFailedToLoad;

                AdRequest request = new AdRequest.Builder().Build();

                _banner.LoadAd(request);
            }
        }

        /// <summary>
        /// A loaded banner shows at once and reports Success, as does one already shown. Otherwise
        /// a load starts, and OnAdLoaded calls Show again with the stored callback.
        /// </summary>
        public void Show(Action<ShowResult> callback)
        {
            _callback = callback;

            if(_isLoaded && !_isShowed)
            {
                _isShowed = true;
                _banner.Show();

                OnCallback(ShowResult.Success);
            }
            else if(_isShowed)
            {
                // Already on screen: nothing to load.
                OnCallback(ShowResult.Success);
            }
            else
            {
                if(!_isLoading)
                {
                    Load();
                }
            }
        }

        public void Hide()
        {
            if(_isShowed)
            {
                // _isLoaded stays true, so the next Show goes straight to display.
                _isShowed = false;
                _banner.Hide();
            }
        }

        private void OnAdLoaded(object sender, EventArgs args)
        {
            _isLoading = false;
            _isLoaded = true;
                
            _banner.OnAdLoaded -= OnAdLoaded;
            _banner.OnAdFailedToLoad -= OnAdFailedToLoad;

            // This call takes the loaded branch, since _isLoaded is now true and _isShowed is
            // still false.
            Show(_callback);
        }

        private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            _isLoading = false;
                
            _banner.OnAdLoaded -= OnAdLoaded;
            _banner.OnAdFailedToLoad -= OnAdFailedToLoad;

            Debug.LogWarningFormat("[AdMob]: ошибка загрузки баннера. Alias: {0}. Placement: {1}.", _settings.Alias, _settings.AdUnitID);
            // The flags leave the banner unloaded, so a later Show requests it again.
            OnCallback(ShowResult.Fail);
        }

        private AdSize ConvertBannerSize(BannerSize size)
        {
			switch(_settings.Size)
			{
				case BannerSize.BANNER:
					return AdSize.Banner;
				case BannerSize.IAB_BANNER:
					return AdSize.IABBanner;
				case BannerSize.LEADERBOARD:
					return AdSize.Leaderboard;
				case BannerSize.MEDIUM_RECTANGLE:
					return AdSize.MediumRectangle;
				case BannerSize.SMART_BANNER:
					return AdSize.SmartBanner;
				// Enum values not listed fall back to a smart banner.
				default:
					return AdSize.SmartBanner;
			}
        }

        private AdPosition ConvertBannerPosition(BannerLayout position)
        {
			switch(_settings.Layout)
			{
				case BannerLayout.BOTTOM:
					return AdPosition.Bottom;
				case BannerLayout.TOP:
					return AdPosition.Top;
				// Layouts other than top and bottom fall back to the bottom edge.
				default:
					return AdPosition.Bottom;
			}
        }

        private void OnCallback(ShowResult result)
        {
            // The callback is cleared before it runs, so each Show reports at most once, and a
            // Show made inside the callback keeps its own.
            if(_callback != null)
            {
                Action<ShowResult> callback = _callback;
                _callback = null;

                callback.Invoke(result);   
            }
        }
    }
}
