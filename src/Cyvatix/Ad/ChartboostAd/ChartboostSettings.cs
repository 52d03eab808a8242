/*
 * Asset, created from the Cyvatix/ChartboostSettings menu, holding the Chartboost app ID and
 * signature plus lists of interstitial and video entries. Video and Interstitial are plain
 * serializable entries that pair an alias with a location name. They differ only in the ad type
 * their alias is built with.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyvatix.AdvertisingCore;

namespace Cyvatix.Ad.ChartboostAd
{
    [CreateAssetMenu(fileName = "ChartboostSettings", menuName = "Cyvatix/ChartboostSettings")]
    public class ChartboostSettings : ScriptableObject
    {
        /// <summary>
        /// Both credentials default to an empty string when not filled in on the asset.
        /// </summary>
        [SerializeField] string m_appID = string.Empty;
        [SerializeField] string m_appSignature = string.Empty;
        [SerializeField] List<Interstitial> m_interstitials = new List<Interstitial>();
        [SerializeField] List<Video> m_videos = new List<Video>();

        public string AppID
        {
            get
            {
                return m_appID;
            }
        }

        public string AppSignature
        {
            get
            {
                return m_appSignature;
            }
        }

        public List<Interstitial> Interstitials
        {
            get
            {
                return m_interstitials;
            }
        }

        public List<Video> Videos
        {
            get
            {
                return m_videos;
            }
        }
    }

    [System.Serializable]
    public class Video
    {
        [SerializeField] AdsAlias m_alias = default;
        /// <summary>
        /// Location names as typed on the asset; they are plain strings here, not CBLocation
        /// values.
        /// </summary>
        [SerializeField] string m_location = string.Empty;

        public Video()
        {
            // Each new entry gets an alias built for AdsType.Video.
            m_alias = new AdsAlias(AdsType.Video);
        }

        public string Alias
        {
            get
            {
                return m_alias.Value;
            }
        }

        public string Location
        {
            get
            {
                return m_location;
            }
        }
    }

    [System.Serializable]
    public class Interstitial
    {
        [SerializeField] AdsAlias m_alias = default;
        [SerializeField] string m_location = string.Empty;

        public Interstitial()
        {
            // Same as Video, except the alias is built for AdsType.Interstitial.
            m_alias = new AdsAlias(AdsType.Interstitial);
        }

        public string Alias
        {
            get
            {
                return m_alias.Value;
            }
        }

        public string Location
        {
            get
            {
                return m_location;
            }
        }
    }
}
