/*
 * Groups the platform wrappers by ad kind into three lists. The constructor stores the given list
 * references as they are, with no copy or null check.
 */
using System.Collections.Generic;

namespace Cyvatix.Ad
{
    public class AdWrappersLists
    {
        public AdWrappersLists(List<IInterstitial> interstitials, List<IVideo> videos, List<IBanner> banners)
        {
            Interstitials = interstitials;
            Videos = videos;
            Banners = banners;
        }

        public List<IInterstitial> Interstitials { get; private set; }
        public List<IVideo> Videos { get; private set; }
        public List<IBanner> Banners { get; private set; }
    }
}
