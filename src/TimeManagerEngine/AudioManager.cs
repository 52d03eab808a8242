using UnityEngine;
using System.Collections.Generic;

namespace TimeManagerEngine
{
	/// <summary>
	/// Plays the game's music: one clip per AudioClipId, in the enum's order.
	/// </summary>
	public class AudioManager : wqGlobalSingletonBehaviour<AudioManager>
	{
		[SerializeField]
		private List<AudioClip> clips = new List<AudioClip>();

		public void PlayMusic(AudioClipId id)
		{
			AudioSource source = GetComponent<AudioSource>();
			if(source == null)
			{
				source = gameObject.AddComponent<AudioSource>();
			}
			source.clip = clips[(int)id];
			source.loop = true;
			source.Play();
		}
	}
}
