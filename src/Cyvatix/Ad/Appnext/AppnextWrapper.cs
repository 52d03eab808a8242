/*
 * Maps Appnext interstitial aliases to AppnextInterstitial objects built from AppnextSettings,
 * reusing one object for aliases that share an ad unit ID and preloading them all when asked to.
 * ShowInterstitial plays a loaded ad, or starts a load and returns false. Outcomes are raised
 * through OnInterstitialShowResult with the alias attached.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Object = UnityEngine.Object;

namespace Cyvatix.Ad.Appnext
{
    public class AppnextWrapper : AdWrapper, IInterstitial
    {
        Dictionary<string, AppnextInterstitial> _interstitials;

        /// <summary>
        /// The empty default handler keeps Invoke from failing when there are no subscribers.
        /// </summary>
        public event Action<AdResult> OnInterstitialShowResult = (AdResult a) => { };

        public AppnextWrapper(AppnextSettings settings, bool withPreload)
        {
            Init(settings);

            if (withPreload)
                Preload();
        }

        void Init(AppnextSettings settings)
        {
            // Created before the loop because FindWrapper searches this dictionary for a matching
            // placement while it is being filled.
            _interstitials = new Dictionary<string, AppnextInterstitial>();

            List<AppnextSettings.AppnextInterstitial> ads = settings.Interstitials;
            foreach (var ad in ads)
            {
                string alias = ad.Alias;
                string adUnitID = ad.AdUnitID;

                var wrapper = FindWrapper(adUnitID);

                if (wrapper == null)
                    wrapper = new AppnextInterstitial(adUnitID);

                // A repeated alias keeps its first wrapper and logs a warning.
                if (!_interstitials.ContainsKey(alias))
                {
                    _interstitials.Add(alias, wrapper);
                }
                else
                {
                    Debug.LogWarning("[AppnextWrapper]: попытка добавить уже настроенный полноэкранный alias: " + alias);
                }
            }
        }

        void Preload()
        {
            foreach (var inter in _interstitials)
            {
                inter.Value.Load();
            }
        }

        #region Interstitial
        public bool ShowInterstitial(string alias)
        {
            AppnextInterstitial wrapper;

            // True only when a loaded ad was shown. An unknown alias returns false at once, and an
            // unready one starts Load and returns false.
            if (_interstitials.TryGetValue(alias, out wrapper))
            {
                if (wrapper.IsLoaded)
                {
                    wrapper.Show(x => OnShowResult(alias, x));
                    return true;
                }

                wrapper.Load();
            }

            return false;
        }

        public string[] GetInterstitialAliases()
        {
            if (_interstitials != null && _interstitials.Count > 0)
            {
                var keys = _interstitials.Keys;

                return keys.ToArray();
            }

            // Returns an empty array rather than null when nothing is configured.
            return new string[0];
        }

        /// <summary>
        /// Returns the first wrapper whose Placement equals the given ad unit ID, or null.
        /// </summary>
        AppnextInterstitial FindWrapper(string placement)
        {
            AppnextInterstitial result = null;

            foreach (var ad in _interstitials)
            {
                result = ad.Value;

                if (result.Placement == placement)
                {
                    return result;
                }
            }

            return null;
        }

        void OnShowResult(string alias, ShowResult result)
        {
            OnInterstitialShowResult.Invoke(new AdResult(alias, result));
        }
        #endregion
    }
}
