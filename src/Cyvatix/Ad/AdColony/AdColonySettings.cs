/*
 * Asset holding the AdColony app ID and a list of video entries, each pairing an alias with a zone
 * ID. The wrapper reads both to configure the SDK and to map aliases onto zones.
 */
using System.Collections.Generic;
using UnityEngine;

using Cyvatix.AdvertisingCore;

namespace Cyvatix.Ad.AdColony
{
	[CreateAssetMenu(fileName = "AdColonySettings", menuName = ("Cyvatix/AdColonySettings"))]
	public class AdColonySettings : ScriptableObject
	{
		[SerializeField, Tooltip("Идентификатор приложения.")]
        private string m_appID = string.Empty;

		[SerializeField]
		private List<Video> m_videos = new List<Video>();

		public string AppID { get { return m_appID; } }

		public List<Video> Videos { get { return m_videos; } }

		[System.Serializable]
		public class Video
		{
			[SerializeField]
			private AdsAlias m_alias;
			[SerializeField]
			private string m_zoneId = string.Empty;

			public Video()
			{
				// Each new entry gets an alias typed as video, so entries added in the Inspector
				// start as the right kind; its text comes from serialized data.
				m_alias = new AdsAlias(AdsType.Video);
			}

			public string Alias { get { return m_alias.Value; } }

			public string ZoneId { get { return m_zoneId; } }
		}
	}
}
