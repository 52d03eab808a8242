// Stand-in for the Google Mobile Ads (AdMob) SDK: its test switch and the one-frame answer to a load.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Set only by a test: every load answers with a failure.
        public static bool FailLoads;

        static MobileAds()
        {
            UnityEngine.Frames.Resetting += () => FailLoads = false;
        }

        // Answers a load one frame later, as the network does.
        internal static void Answer(Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            UnityEngine.Frames.Later(() =>
            {
                if (FailLoads)
                    failed(new AdFailedToLoadEventArgs("No fill"));
                else
                    loaded();
            });
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
