/*
 * Routes interstitial requests by alias to the platform wrappers that serve the alias, in the
 * order the wrappers were passed in, and funnels every result into one OnShowInterstitialResult
 * event. ShowInterstitial asks each wrapper in turn and stops at the first that starts a show.
 * That wrapper then reports through its own event, which this class subscribes to at registration.
 * If no wrapper is configured for the alias, or none has an ad ready, Fail is raised at once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Cyvatix.Ad
{
    public class InterstitialsManager
    {
        private Dictionary<string, List<IInterstitial>> _adPlatforms; 

        public InterstitialsManager(List<IInterstitial> wrappers)
        {
            Init(wrappers);
        }

        private void Init(List<IInterstitial> wrappers)
        {
            _adPlatforms = new Dictionary<string, List<IInterstitial>>();

            int count = wrappers.Count;
            for(int i = 0; i < count; i++)
            {
                IInterstitial wrapper = wrappers[i];
                string[] aliases = wrapper.GetInterstitialAliases();
                AddWrapper(aliases, wrapper);
            }

            Debug.Log("[InterstitialsManager]: настроеных alias-ов: " + _adPlatforms.Count);
        }

        private void AddWrapper(string[] aliases, IInterstitial wrapper)
        {
            int count = aliases.Length;
            for(int i = 0; i < count; i++)
            {
                string alias = aliases[i];
                AddWrapper(alias, wrapper);
            }

            // Subscribed once per wrapper, however many aliases it has, so each result is
            // forwarded once.
            wrapper.OnInterstitialShowResult += OnShowResult;
        }

        private void AddWrapper(string alias, IInterstitial wrapper)
        {
            List<IInterstitial> types;
            if(_adPlatforms.TryGetValue(alias, out types))
            {
                types.Add(wrapper);
            }
            else
            {
                types = new List<IInterstitial>() { wrapper };
                _adPlatforms.Add(alias, types);
            }
        }

        public void ShowInterstitial(string alias)
        {
            List<IInterstitial> wrappers;
            if(_adPlatforms.TryGetValue(alias, out wrappers))
            {
                int count = wrappers.Count;
                // Order sets priority: the first wrapper able to show wins, and later wrappers are
                // not asked.
                for(int i = 0; i < count; i++)
                {
                    IInterstitial wrapper = wrappers[i];
                    bool isShowed = wrapper.ShowInterstitial(alias);
                    if(isShowed)
                    {
                        return;
                    }                    
                }

                Debug.LogWarning("[InterstitialsManager]: отсутствует загруженная реклама для: " + alias);
                // Raised synchronously, inside the ShowInterstitial call.
                OnShowInterstitialResult.Invoke(new AdResult(alias, ShowResult.Fail));
            }
            else
            {
                Debug.LogWarning("[InterstitialsManager]: отсутствуют настроенные плодащки для: " + alias);
                OnShowInterstitialResult.Invoke(new AdResult(alias, ShowResult.Fail));
            }
        }
        
        private void OnShowResult(AdResult result)
        {
            OnShowInterstitialResult.Invoke(result);
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null event.
        /// </summary>
        public event Action<AdResult> OnShowInterstitialResult = (AdResult a) => {};
    }
}
