/*
 * Asset listing the AdMob units for each ad kind: banners with a layout, size and unit ID,
 * interstitials with a unit ID, and videos with a placement. Each entry's constructor sets an
 * alias typed to match its list, so entries added in the Inspector start as the right kind.
 */
using System.Collections.Generic;
using UnityEngine;

using Cyvatix.AdvertisingCore;

namespace Cyvatix.Ad.AdMob
{
	[CreateAssetMenu(fileName = "AdMobSettings", menuName = ("Cyvatix/AdMobSettings"))]
	public class AdMobSettings : ScriptableObject
	{
		[SerializeField]
		private List<Banner> m_banners = new List<Banner>();
		[SerializeField]
		private List<Interstitial> m_interstitials = new List<Interstitial>();
		/// <summary>
		/// Video entries hold a placement string rather than an ad unit ID.
		/// </summary>
		[SerializeField]
		private List<Video> _video = new List<Video>();

		public List<Banner> Banners { get { return m_banners; } }

		public List<Interstitial> Interstitials { get { return m_interstitials; } }

		public List<Video> Videos { get { return _video; } }

		[System.Serializable]
		public class Banner
		{
			[SerializeField]
			private AdsAlias m_alias;
			/// <summary>
			/// Only the top and bottom values map to positions; the banner class places anything
			/// else at the bottom.
			/// </summary>
			[SerializeField, Tooltip("Расположение.")]
			private BannerLayout m_layout;
			/// <summary>
			/// The banner class converts this to an SDK size, and any value it does not list
			/// becomes a smart banner.
			/// </summary>
			[SerializeField, Tooltip("Размер.")]
			private BannerSize m_size;
			[SerializeField, Tooltip("Идентификатор рекламного блока.")]
			private string m_adUnitID = string.Empty;

			public Banner()
			{
				// The alias is typed as a banner; its text comes from the serialized value.
				m_alias = new AdsAlias(AdsType.Banner);
			}

			public string Alias { get { return m_alias.Value; } }

			public string AdUnitID { get { return m_adUnitID; } }

			public BannerLayout Layout { get { return m_layout; } }

			public BannerSize Size { get { return m_size; } }
		}

		[System.Serializable]
		public class Interstitial
		{
			[SerializeField]
			private AdsAlias m_alias;
			[SerializeField, Tooltip("Идентификатор рекламного блока.")]
			private string m_adUnitID = string.Empty;

			public Interstitial()
			{
				m_alias = new AdsAlias(AdsType.Interstitial);
			}

			public string Alias { get { return m_alias.Value; } }

			public string AdUnitID { get { return m_adUnitID; } }
		}

		[System.Serializable]
		public class Video
		{
			[SerializeField]
			private AdsAlias m_alias;
			[SerializeField]
			private string _placement = string.Empty;

			public Video()
			{
				m_alias = new AdsAlias(AdsType.Video);
			}

			public string Alias { get { return m_alias.Value; } }

			public string Placement { get { return _placement; } }
		}
	}
}
