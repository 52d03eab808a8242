/*
 * Offers Unity Ads videos by alias. The constructor maps each configured alias to a wrapper for
 * one zone, reusing the same wrapper for aliases that share a zone id. There is no connection
 * step, and readiness is read from the SDK on each call. Show results come back through
 * OnVideoShowResult, tagged with the alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvatix.Ad.UnityAd
{
	public class UnityAdsWrapper : AdWrapper, IVideo
	{
		/// <summary>
		/// Starts with an empty handler, so raising it without subscribers does not throw.
		/// </summary>
		public event Action<AdResult>            OnVideoShowResult          = a => {};

		private Dictionary<string, UnityAdsVideo>        _videos;

		public UnityAdsWrapper(UnityAdsSettings settings)
		{
			InitialiseVideos(settings);
		}

		private void InitialiseVideos(UnityAdsSettings settings)
		{
			_videos = new Dictionary<string, UnityAdsVideo>();
			List<UnityAdsSettings.Video> videos = settings.Videos;
			foreach (UnityAdsSettings.Video v in videos)
			{
				string    alias     = v.Alias;
				string    placement = v.ZoneId;
				UnityAdsVideo videoWrapper = FindVideoWrapper(placement);

				if (videoWrapper == null)
				{
					videoWrapper = new UnityAdsVideo(placement);
				}

				// A repeated alias is logged, and the first mapping is kept.
				if (!_videos.ContainsKey(alias))
				{
					_videos.Add(alias, videoWrapper);
				}
				else
				{
					Debug.LogWarning("[UnityAdsWrapper]: попытка добавить уже настроенный видео alias: " + alias);
				}
			}
		}
		
		#region Video

		/// <summary>
		/// Returns false for an unknown alias or for a placement the SDK does not report as ready.
		/// Unlike the Chartboost wrapper, it never requests a load here.
		/// </summary>
		public bool ShowVideo(string alias)
		{
			UnityAdsVideo video;
			if (_videos.TryGetValue(alias, out video) && video.IsLoaded)
			{
				// OnResult будет вызван только при показе видео.
				video.Show(x => VideoShowResult(alias, x));
				return true;
			}
			// Видео не настроено.
			return false;
		}

		public string[] GetVideoAliases()
		{
			if (_videos != null && _videos.Count > 0)
			{
				Dictionary<string, UnityAdsVideo>.KeyCollection keys = _videos.Keys;
				return keys.ToArray();
			}

			return new string[0];
		}

		private UnityAdsVideo FindVideoWrapper(string placement)
		{
			UnityAdsVideo result = null;

			foreach (KeyValuePair<string, UnityAdsVideo> pair in _videos)
			{
				result = pair.Value;
				if (result.Placement == placement)
				{
					return result;
				}
			}

			return null;
		}

		private void VideoShowResult(string alias, ShowResult result)
		{
			this.OnVideoShowResult(new AdResult(alias, result));
		}

		public bool IsLoaded(string alias)
		{
			UnityAdsVideo video;
			if (_videos.TryGetValue(alias, out video))
			{
				return video.IsLoaded;
			}

			return false;
		}

		#endregion
	}
}
