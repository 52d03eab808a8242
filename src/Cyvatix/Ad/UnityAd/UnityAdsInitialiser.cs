/*
 * Inspector component that builds a Unity Ads wrapper from its settings asset; without an asset it
 * logs an error and returns null.
 */
using UnityEngine;

namespace Cyvatix.Ad.UnityAd
{
	public class UnityAdsInitialiser : WrapperInitialiser
	{
		[SerializeField]
		private UnityAdsSettings _settings;

		public override AdWrapper Initialise()
		{
			if (_settings != null)
			{
				UnityAdsWrapper wrapper = new UnityAdsWrapper(_settings);
				return wrapper;
			}
			else
			{
				Debug.LogError("[AppnextInitialiser]: отсутствует файл настроек в инициализаторе");
			}

			Debug.Log("[AppnextInitialiser]: define CYVATIX_AD_MOB not enabled");
			return null;
		}
	}
}
