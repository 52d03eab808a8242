// Stand-in for Unity Ads: placements that load on their own once asked about, and shows with a result callback.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Set only by a test: every placement load fails.
        public static bool FailLoads;

        private static readonly HashSet<string> s_loading = new HashSet<string>();
        private static readonly HashSet<string> s_ready = new HashSet<string>();

        static Advertisement()
        {
            Frames.Resetting += () =>
            {
                FailLoads = false;
                s_loading.Clear();
                s_ready.Clear();
            };
        }

        // A placement not ready starts loading and is ready one frame later.
        public static bool IsReady(string placementId)
        {
            if (!s_ready.Contains(placementId) && s_loading.Add(placementId))
            {
                Frames.Later(() =>
                {
                    s_loading.Remove(placementId);
                    if (!FailLoads) s_ready.Add(placementId);
                });
            }
            return s_ready.Contains(placementId);
        }

        // A ready placement is used up by its show, which is finished one frame later.
        public static void Show(string placementId, ShowOptions options)
        {
            bool ready = s_ready.Remove(placementId);
            if (ready) Debug.LogFormat("[UnityAds] video {0} shown", placementId);
            Frames.Later(() => options.resultCallback?.Invoke(ready ? ShowResult.Finished : ShowResult.Failed));
        }
    }
}
