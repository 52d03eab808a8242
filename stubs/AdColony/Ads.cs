// Stand-in for the AdColony SDK: configuration, interstitial (video) requests and shows for zones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony
{
    public enum AdOrientationType
    {
        AdColonyOrientationAll
    }

    public class AppOptions
    {
        public AdOrientationType AdOrientation;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    // One configured zone; the callers only count them.
    public class Zone
    {
    }

    public class InterstitialAd
    {
        internal InterstitialAd(string zoneId)
        {
            ZoneId = zoneId;
        }

        public string ZoneId { get; private set; }

        // An ad expires after a time on the network; the stand-in's do not.
        public bool Expired { get { return false; } }

        // A shown ad is used up: showing it again does nothing.
        internal bool Shown;
    }

    public static class Ads
    {
        // Set only by a test: every request answers with a failure.
        public static bool FailLoads;

        public static event Action<List<Zone>> OnConfigurationCompleted;
        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnClosed;

        static Ads()
        {
            Frames.Resetting += () =>
            {
                FailLoads = false;
                OnConfigurationCompleted = null;
                OnRequestInterstitial = null;
                OnRequestInterstitialFailedWithZone = null;
                OnClosed = null;
            };
        }

        // Answers one frame later with one zone for each zone id given.
        public static void Configure(string appId, AppOptions options, params string[] zoneIds)
        {
            var zones = new List<Zone>();
            foreach (string id in zoneIds) zones.Add(new Zone());
            Frames.Later(() => OnConfigurationCompleted?.Invoke(zones));
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions options)
        {
            Frames.Later(() =>
            {
                if (FailLoads)
                    OnRequestInterstitialFailedWithZone?.Invoke(zoneId);
                else
                    OnRequestInterstitial?.Invoke(new InterstitialAd(zoneId));
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            if (ad.Shown) return;
            ad.Shown = true;
            Debug.LogFormat("[AdColony] interstitial {0} shown", ad.ZoneId);
            Frames.Later(() => OnClosed?.Invoke(ad));
        }
    }
}
