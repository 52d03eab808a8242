// Stand-in for the Appnext SDK: an interstitial for one placement.
using System;
using UnityEngine;

namespace appnext
{
    public class Ad
    {
        // Set only by a test: every load answers with an error.
        public static bool FailLoads;

        static Ad()
        {
            Frames.Resetting += () => FailLoads = false;
        }
    }

    public class Interstitial : Ad
    {
        private readonly string _placementID;
        private bool _loaded;

        public event Action<Ad> onAdLoadedDelegate;
        public event Action<Ad, string> onAdErrorDelegate;
        public event Action<Ad> onAdClosedDelegate;

        public Interstitial(string placementID)
        {
            _placementID = placementID;
        }

        public bool isAdLoaded()
        {
            return _loaded;
        }

        public void loadAd()
        {
            Frames.Later(() =>
            {
                if (FailLoads)
                {
                    onAdErrorDelegate?.Invoke(this, "NO_ADS");
                }
                else
                {
                    _loaded = true;
                    onAdLoadedDelegate?.Invoke(this);
                }
            });
        }

        // A loaded ad is used up by its show, which is closed one frame later.
        public void showAd()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.LogFormat("[Appnext] interstitial {0} shown", _placementID);
            Frames.Later(() => onAdClosedDelegate?.Invoke(this));
        }
    }
}
