/*
 * Routes banner requests by alias to the platform wrappers that serve the alias, kept in the order
 * the wrappers were passed in. ShowBanner refuses while some wrapper already shows or loads that
 * alias; otherwise it asks the wrappers in turn until one accepts. When an accepted banner later
 * reports Fail, the search resumes after that wrapper, so showing falls through the platforms one
 * by one. Hide hides the wrapper currently showing the alias.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Cyvatix.Ad
{
    public class BannersManager
    {
        /// <summary>
        /// Maps each alias to the wrappers offering it, in registration order; a wrapper appears
        /// under every alias it reports.
        /// </summary>
        private Dictionary<string, List<IBanner>> _adPlatforms; 

        public BannersManager(List<IBanner> wrappers)
        {
            Init(wrappers);
        }

        private void Init(List<IBanner> wrappers)
        {
            _adPlatforms = new Dictionary<string, List<IBanner>>();

            int count = wrappers.Count;
            for(int i = 0; i < count; i++)
            {
                IBanner wrapper = wrappers[i];
                string[] aliases = wrapper.GetBannerAliases();
                AddWrapper(aliases, wrapper);
            }

            Debug.Log("[BannersManager]: настроеных alias-ов: " + _adPlatforms.Count);
        }

        private void AddWrapper(string[] aliases, IBanner wrapper)
        {
            int count = aliases.Length;
            for(int i = 0; i < count; i++)
            {
                string alias = aliases[i];
                AddWrapper(alias, wrapper);
            }
        }

        private void AddWrapper(string alias, IBanner wrapper)
        {
            List<IBanner> types;
            if(_adPlatforms.TryGetValue(alias, out types))
            {
                types.Add(wrapper);
            }
            else
            {
                types = new List<IBanner>() { wrapper };
                _adPlatforms.Add(alias, types);
            }
        }

        /// <summary>
        /// index is the position of the last wrapper tried; the default of -1 starts the search at
        /// the first wrapper.
        /// </summary>
        public void ShowBanner(string alias, int index = -1)
        {
            IBanner opened = FindOpenedBanner(alias);

            if(opened == null)
            {
                OpenBanner(alias, index);
            }
            else
            {
                Debug.LogWarning("[BannersManager]: уже показан, либо загружается баннер для: " + alias);
            }
        }

        private void OpenBanner(string alias, int index)
        {
            List<IBanner> wrappers;
            if(_adPlatforms.TryGetValue(alias, out wrappers))
            {
                int count = wrappers.Count;
                // Starting at index + 1 skips wrappers already tried: with wrappers A and B, if A
                // fails at index 0, the retry asks only B.
                for(int i = index + 1; i < count; i++)
                {
                    IBanner wrapper = wrappers[i];
                    // Stops at the first wrapper that accepts, and its result arrives later
                    // through the callback. If no wrapper accepts, nothing is reported.
                    bool isShowed = wrapper.ShowBanner(alias, (result) => OnShowResult(alias, i, result));
                    if(isShowed)
                    {
                        return;
                    }
                }
            }
        }

        public void Hide(string alias)
        {
            IBanner opened = FindOpenedBanner(alias);
            if(opened != null)
            {
                opened.HideBanner(alias);
            }
            else
            {
                Debug.LogWarning("[BannersManager]: нет отображаемых баннеров для: " + alias);
            }
        }

        private IBanner FindOpenedBanner(string alias)
        {
            IBanner result = null;
            List<IBanner> wrappers;
            if(_adPlatforms.TryGetValue(alias, out wrappers))
            {
                // Returns the first wrapper that reports this alias as shown, or null.
                result = wrappers.Find(x => x.IsShowed(alias));
            }
            else
            {
                Debug.LogWarning("[BannersManager]: отсутствуют настроенные баннеры для: " + alias);
            }

            return result;
        }

        private void OnShowResult(string alias, int index, ShowResult result)
        {
            if(result == ShowResult.Fail)
            {
                // After the last wrapper fails, the loop has nothing left to try and the request
                // ends without a report.
                ShowBanner(alias, index);
            }
            else
            {
                Debug.Log("[BannerManager]: успешно включено отображение баннера: " + alias);
            }
        }
    }
}
