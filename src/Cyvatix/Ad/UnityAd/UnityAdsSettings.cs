/*
 * Settings asset, created from the editor's asset menu, that lists Unity Ads video entries; each
 * entry pairs an alias with a zone id used as the placement.
 */
using System.Collections.Generic;
using Cyvatix.AdvertisingCore;
using UnityEngine;

namespace Cyvatix.Ad.UnityAd
{
	[CreateAssetMenu(fileName = "UnityAdsSettings", menuName = "Cyvatix/UnityAdsSettings")]
	public class UnityAdsSettings : ScriptableObject
	{
		public List<Video> Videos
		{
			get
			{
				return this.m_videos;
			}
		}

		[SerializeField]	
		private List<Video> m_videos = new List<Video>();

		[System.Serializable]
		public class Video
		{
			[SerializeField]
			private AdsAlias m_alias;

			[SerializeField]
			private string m_zoneId = string.Empty;

			/// <summary>
			/// A new entry starts with an alias tagged with the video ad type.
			/// </summary>
			public Video()
			{
				this.m_alias = new AdsAlias(AdsType.Video);
			}

			public string Alias
			{
				get
				{
					return m_alias.Value;
				}
			}

			public string ZoneId
			{
				get
				{
					return m_zoneId;
				}
			}
		}
	}
}
