using System;

namespace Cyvatix.Ad
{
    /// <summary>
    /// A wrapper that shows interstitials by alias. The result of a shown ad comes through the
    /// event.
    /// </summary>
    public interface IInterstitial
    {
        event Action<AdResult> OnInterstitialShowResult;

        string[] GetInterstitialAliases();

        bool ShowInterstitial(string alias);
    }
}
