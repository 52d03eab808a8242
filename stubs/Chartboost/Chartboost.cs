// Stand-in for the Chartboost SDK: start-up, caching and showing interstitials and rewarded videos by location.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        NoAdFound
    }

    public class CBLocation
    {
        private static readonly Dictionary<string, CBLocation> s_locations = new Dictionary<string, CBLocation>();
        private readonly string _name;

        private CBLocation(string name)
        {
            _name = name;
        }

        // The same name gives the same location.
        public static CBLocation locationFromName(string name)
        {
            CBLocation location;
            if (!s_locations.TryGetValue(name, out location))
            {
                location = new CBLocation(name);
                s_locations.Add(name, location);
            }
            return location;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public class Chartboost : MonoBehaviour
    {
        // Set only by a test: every cache request answers with a failure.
        public static bool FailLoads;

        private static Chartboost s_instance;
        private static readonly HashSet<CBLocation> s_interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> s_videos = new HashSet<CBLocation>();
        // Ends the impression on screen without its close or completion (the user leaves it).
        private static Action s_dismissOnScreen;

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;

        static Chartboost()
        {
            Frames.Resetting += () =>
            {
                FailLoads = false;
                s_interstitials.Clear();
                s_videos.Clear();
                s_dismissOnScreen = null;
                didInitialize = null;
                didCacheInterstitial = null;
                didFailToLoadInterstitial = null;
                didCloseInterstitial = null;
                didDismissInterstitial = null;
                didCacheRewardedVideo = null;
                didFailToLoadRewardedVideo = null;
                didCompleteRewardedVideo = null;
                didDismissRewardedVideo = null;
            };
        }

        // The SDK's component, on its own object kept across scenes; it reports a start one frame later.
        public static Chartboost CreateWithAppId(string appId, string appSignature)
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("Chartboost");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<Chartboost>();
            }
            Frames.Later(() => didInitialize?.Invoke(true));
            return s_instance;
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return s_interstitials.Contains(location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return s_videos.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Frames.Later(() =>
            {
                if (FailLoads)
                {
                    didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                }
                else
                {
                    s_interstitials.Add(location);
                    didCacheInterstitial?.Invoke(location);
                }
            });
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Frames.Later(() =>
            {
                if (FailLoads)
                {
                    didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
                }
                else
                {
                    s_videos.Add(location);
                    didCacheRewardedVideo?.Invoke(location);
                }
            });
        }

        // A cached interstitial is used up by its show, which is closed one frame later.
        public static void showInterstitial(CBLocation location)
        {
            if (!s_interstitials.Remove(location)) return;
            Debug.LogFormat("[Chartboost] interstitial {0} shown", location);
            OnScreen(() => didDismissInterstitial?.Invoke(location), () => didCloseInterstitial?.Invoke(location));
        }

        // A cached video is used up by its show; played to its end one frame later, it grants its reward.
        public static void showRewardedVideo(CBLocation location)
        {
            if (!s_videos.Remove(location)) return;
            Debug.LogFormat("[Chartboost] rewarded video {0} shown", location);
            OnScreen(() => didDismissRewardedVideo?.Invoke(location), () => didCompleteRewardedVideo?.Invoke(location, 0));
        }

        // Closes the impression on screen before its end: it is dismissed, without close or reward.
        public static void closeImpression()
        {
            Action dismiss = s_dismissOnScreen;
            s_dismissOnScreen = null;
            dismiss?.Invoke();
        }

        private static void OnScreen(Action dismiss, Action end)
        {
            s_dismissOnScreen = dismiss;
            Frames.Later(() =>
            {
                if (s_dismissOnScreen != dismiss) return;
                s_dismissOnScreen = null;
                end();
            });
        }
    }
}
