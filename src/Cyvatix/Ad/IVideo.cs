using System;

namespace Cyvatix.Ad
{
    /// <summary>
    /// A wrapper that shows videos by alias. The result of a shown video comes through the event.
    /// </summary>
    public interface IVideo
    {
        event Action<AdResult> OnVideoShowResult;

        string[] GetVideoAliases();

        bool ShowVideo(string alias);

        bool IsLoaded(string alias);
    }
}
