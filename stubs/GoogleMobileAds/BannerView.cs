// Stand-in for the Google Mobile Ads (AdMob) SDK: a banner view, its sizes and positions.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("Banner");
        public static readonly AdSize IABBanner = new AdSize("IABBanner");
        public static readonly AdSize Leaderboard = new AdSize("Leaderboard");
        public static readonly AdSize MediumRectangle = new AdSize("MediumRectangle");
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        private readonly string _name;

        private AdSize(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;
        private readonly AdSize _size;
        private readonly AdPosition _position;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            _adUnitId = adUnitId;
            _size = size;
            _position = position;
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Answer(() => OnAdLoaded?.Invoke(this, EventArgs.Empty),
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        /// <summary>
        /// Show and Hide only write a log line in this stub, unlike the real SDK, which shows and
        /// hides the banner on screen.
        /// </summary>
        public void Show()
        {
            Debug.LogFormat("[AdMob] banner {0} shown: {1} at {2}", _adUnitId, _size, _position);
        }

        public void Hide()
        {
            Debug.LogFormat("[AdMob] banner {0} hidden", _adUnitId);
        }
    }
}
