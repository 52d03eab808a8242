using System.Collections.Generic;
using UnityEngine;

namespace Cyvatix.Ad
{
    /// <summary>
    /// Starts the ads: builds a wrapper with each initialiser and hands them to AdManager by the
    /// kinds they serve. The list order is the fallback order.
    /// </summary>
    public class AdInitialiser : MonoBehaviour
    {
        [SerializeField]
        private List<WrapperInitialiser> _initialisers = new List<WrapperInitialiser>();

        private void Awake()
        {
            List<IInterstitial> interstitials = new List<IInterstitial>();
            List<IVideo> videos = new List<IVideo>();
            List<IBanner> banners = new List<IBanner>();

            foreach (WrapperInitialiser initialiser in _initialisers)
            {
                if (initialiser == null)
                {
                    continue;
                }

                // An initialiser without settings gives null: it serves nothing.
                AdWrapper wrapper = initialiser.Initialise();

                if (wrapper is IInterstitial interstitial)
                    interstitials.Add(interstitial);
                if (wrapper is IVideo video)
                    videos.Add(video);
                if (wrapper is IBanner banner)
                    banners.Add(banner);
            }

            AdManager.Instance.Initialise(new AdWrappersLists(interstitials, videos, banners));
        }
    }
}
