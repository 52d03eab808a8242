/*
 * Serializable alias for an ad entry. It holds the ad kind, fixed at construction, and a text
 * value that only Unity serialization fills, since no code here sets it.
 */
using System;

using UnityEngine;

using Cyvatix.Ad;

namespace Cyvatix.AdvertisingCore
{
    [Serializable]
    public class AdsAlias
    {
        [SerializeField]
        private AdsType m_type;
        [SerializeField]
        private string m_value;

        public AdsAlias(AdsType type)
        {
            m_type = type;
        }

        public AdsType Type { get { return m_type; } }

        public string Value { get { return m_value; } }
    }
}
