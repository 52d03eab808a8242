/*
 * Asset, created from the Cyvatix/AppnextSettings menu, that lists Appnext interstitial entries,
 * each pairing an alias with an ad unit ID; AppnextWrapper reads this list to build its alias map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyvatix.Ad.Appnext
{
    [CreateAssetMenu(fileName = "AppnextSettings", menuName = "Cyvatix/AppnextSettings")]
    public class AppnextSettings : ScriptableObject
    {
        /// <summary>
        /// Here AppnextInterstitial is the nested entry class below, not the ad-handling class of
        /// the same name in this namespace.
        /// </summary>
        [SerializeField] List<AppnextInterstitial> _interstitials = new List<AppnextInterstitial>();

        public List<AppnextInterstitial> Interstitials
        {
            get
            {
                return _interstitials;
            }
        }


        [System.Serializable]
        public class AppnextInterstitial
        {
            [SerializeField] AdvertisingCore.AdsAlias m_alias = default;
            [Tooltip("Идентификатор рекламного блока.")]
            [SerializeField] string m_adUnitID = string.Empty;

            public AppnextInterstitial()
            {
                // Each new entry gets an alias built for the Interstitial ad type.
                m_alias = new AdvertisingCore.AdsAlias(
                    AdvertisingCore.AdsType.Interstitial);
            }

            public string Alias
            {
                get
                {
                    return m_alias.Value;
                }
            }

            public string AdUnitID
            {
                get
                {
                    return m_adUnitID;
                }
            }
        }
    }
}
