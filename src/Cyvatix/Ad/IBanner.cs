using System;

namespace Cyvatix.Ad
{
    /// <summary>
    /// A wrapper that shows and hides banners by alias. The result of a show comes through its
    /// callback.
    /// </summary>
    public interface IBanner
    {
        string[] GetBannerAliases();

        bool ShowBanner(string alias, Action<ShowResult> resultCallback);

        void HideBanner(string alias);

        bool IsShowed(string alias);
    }
}
