/*
 * Routes video requests by alias to the platform wrappers that serve the alias, in the order the
 * wrappers were passed in, and funnels their results into one OnShowVideoResult event. ShowVideo
 * asks each wrapper in turn and stops at the first that starts playing; that wrapper later reports
 * through its own event, which is subscribed at registration. A missing alias, or no wrapper
 * ready, raises Fail at once. IsVideoReady checks readiness without showing anything.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Cyvatix.Ad
{
    public class VideosManager
    {
        private Dictionary<string, List<IVideo>> _adPlatforms; 

        public VideosManager(List<IVideo> wrappers)
        {
            Init(wrappers);
        }

        private void Init(List<IVideo> wrappers)
        {
            _adPlatforms = new Dictionary<string, List<IVideo>>();

            int count = wrappers.Count;
            for(int i = 0; i < count; i++)
            {
                IVideo wrapper = wrappers[i];
                string[] aliases = wrapper.GetVideoAliases();
                AddWrapper(aliases, wrapper);
            }

            Debug.Log("[VideosManager]: настроеных alias-ов: " + _adPlatforms.Count);
        }

        private void AddWrapper(string[] aliases, IVideo wrapper)
        {
            int count = aliases.Length;
            for(int i = 0; i < count; i++)
            {
                string alias = aliases[i];
                AddWrapper(alias, wrapper);
            }

            // Subscribed once per wrapper, however many aliases it has, so each result is
            // forwarded once.
            wrapper.OnVideoShowResult += OnShowResult;
        }

        private void AddWrapper(string alias, IVideo wrapper)
        {
            List<IVideo> types;
            if(_adPlatforms.TryGetValue(alias, out types))
            {
                types.Add(wrapper);
            }
            else
            {
                types = new List<IVideo>() { wrapper };
                _adPlatforms.Add(alias, types);
            }
        }

        public void ShowVideo(string alias)
        {
            List<IVideo> wrappers;
            if(_adPlatforms.TryGetValue(alias, out wrappers))
            {
                int count = wrappers.Count;
                // Order sets priority: the first wrapper able to play wins, and later wrappers are
                // not asked.
                for(int i = 0; i < count; i++)
                {
                    IVideo wrapper = wrappers[i];
                    bool isShowed = wrapper.ShowVideo(alias);
                    if(isShowed)
                    {
                        return;
                    }                    
                }

                Debug.LogWarning("[VideosManager]: отсутствует загруженная реклама для: " + alias);
                // A wrapper that returned false may have started a load (AdColonyWrapper does), so
                // a later call for the same alias can still succeed.
                OnShowVideoResult.Invoke(new AdResult(alias, ShowResult.Fail));
            }
            else
            {
                Debug.LogWarning("[VideosManager]: отсутствуют настроенные плодащки для: " + alias);
                OnShowVideoResult.Invoke(new AdResult(alias, ShowResult.Fail));
            }
        }
        
        public bool IsVideoReady(string alias)
        {
            List<IVideo> wrappers;
            if(_adPlatforms.TryGetValue(alias, out wrappers))
            {
                // True when any wrapper for the alias reports a loaded video.
                IVideo wrapper = wrappers.Find(x => x.IsLoaded(alias));
                return wrapper != null;
            }
            else
            {
                Debug.LogWarning("[VideosManager]: отсутствуют настроенные плодащки для: " + alias);
                return false;
            }
        }

        private void OnShowResult(AdResult result)
        {
            OnShowVideoResult.Invoke(result);
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null event.
        /// </summary>
        public event Action<AdResult> OnShowVideoResult = (AdResult a) => {};
    }
}
