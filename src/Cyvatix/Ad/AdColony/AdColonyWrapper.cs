/*
 * Implements video ads over AdColony. The constructor maps each configured alias to an
 * AdColonyVideo, and entries with the same zone ID share one instance. It then configures the SDK
 * with the distinct zone IDs. Once configuration returns zones, the wrapper counts as connected
 * and, if asked, loads every video. ShowVideo plays a loaded video for an alias and forwards its
 * outcome through OnVideoShowResult; until the wrapper is connected, it retries the connection and
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using AdColony;

namespace Cyvatix.Ad.AdColony
{
    public class AdColonyWrapper : AdWrapper, IVideo
	{	
        /// <summary>
        /// Keyed by alias; several aliases may point at the same AdColonyVideo.
        /// </summary>
        private Dictionary<string, AdColonyVideo> _videos;
		private AdColonySettings _settings;

		private bool _isConnected;
		/// <summary>
		/// Set while a Configure call is pending, so a second Connect does not start another.
		/// </summary>
		private bool _isConnecting;

        private bool _withPreload;

		public AdColonyWrapper(AdColonySettings settings, bool withPreload)
		{
            _isConnected = false;
            _isConnecting = false;

			_settings = settings;

            _withPreload = withPreload;

            InitialiseVideos();
            Connect();
		}

        private void InitialiseVideos()
        {
			_videos = new Dictionary<string, AdColonyVideo>();
			List<AdColonySettings.Video> videos = _settings.Videos;
			foreach (AdColonySettings.Video v in videos)
			{
				string alias = v.Alias;
                string placement = v.ZoneId;

                // Reusing the instance for a zone already seen means aliases a and b on zone z1
                // share one load state, and GetZoneIds sends z1 once.
                AdColonyVideo wrapper = FindVideoWrapper(placement);
                if (wrapper == null)
                {
                    wrapper = new AdColonyVideo(placement);
                }

				// A repeated alias keeps its first entry; the later one is only logged.
				if (!_videos.ContainsKey(alias))
				{
					_videos.Add(alias, wrapper);
				}
				else
				{
					Debug.LogWarning("[AdColonyWrapper]: попытка добавить уже настроенный видео alias: " + alias);
				}
			}
        }
        
		private void Connect()
		{
			// With no network this returns before setting _isConnecting, so a later ShowVideo can
			// try again.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.LogError("[AdColony]: Сеть не доступна.");
				return;
			}

			if (!_isConnecting)
			{
				_isConnecting = true;

				Connection();
			}
		}

        private void Connection()
        {
			string appId = _settings.AppID;
			string[] zoneIds = GetZoneIds();

			AppOptions appOptions = new AppOptions
			{
				AdOrientation = AdOrientationType.AdColonyOrientationAll
			};

            // Attached for each attempt and removed in OnConnect, so each connection attempt is
            // handled once.
            Ads.OnConfigurationCompleted += OnConnect;
			Ads.Configure(appId, appOptions, zoneIds);

            Debug.LogWarning("[AdColony]: Подключение начато.");
        }

        private void OnConnect(List<Zone> zones)
        {
			Ads.OnConfigurationCompleted -= OnConnect;

            // Configuration counts as connected only when it returns at least one zone. A null or
            // empty list leaves the wrapper disconnected, and the next ShowVideo reconnects.
            bool isConnected = zones != null && zones.Count > 0;
            _isConnecting = false;
			_isConnected = isConnected;

            if(isConnected)
            {
                Debug.LogWarning("[AdColony]: Подключение успешно.");

                if(_withPreload)
                {
                    Preload();
                }
            }
            else
            {
                Debug.LogWarning("[AdColony]: Сбой подключения.");
            }
        }

        private void Preload()
        {
            // A shared instance gets Load once per alias, but Load ignores calls while loading or
            // already loaded.
            foreach(KeyValuePair<string, AdColonyVideo> wrapper in _videos)
            {
                AdColonyVideo video = wrapper.Value;
                video.Load();
            }
        }

        /// <summary>
        /// Returns true only when a loaded video starts playing. An unknown alias returns false. So
        /// does an unloaded video, but only after a load starts, so a later call may succeed.
        /// </summary>
        public bool ShowVideo(string alias)
        {
            if(!_isConnected)
                {
                    Connect();
                    return false;
                }

            AdColonyVideo video;
			if (_videos.TryGetValue(alias, out video))
			{
				if (video.IsLoaded)
				{
					video.Show((x) => VideoShowResult(alias, x));
					return true;
				}
				else
				{
                    video.Load();
				}
			}

			return false;
        }

        public string[] GetVideoAliases()
        {
            string[] result;
            if(_videos != null && _videos.Count > 0)
            {
                result = _videos.Keys.ToArray();
            }
            else
            {
                result = new string[0];
            }

            return result;
        }

        /// <summary>
        /// Linear scan by zone ID over the aliases added so far; returns null when none matches.
        /// </summary>
        private AdColonyVideo FindVideoWrapper(string placement)
        {
            AdColonyVideo result = null;
            foreach(KeyValuePair<string, AdColonyVideo> wrapper in _videos)
            {
                result = wrapper.Value;
                if(result.ZoneID == placement)
                {
                    return result;
                }
            }

            return null;
        }

        private void VideoShowResult(string alias, ShowResult result)
        {
            OnVideoShowResult.Invoke(new AdResult(alias, result));
        }

        public bool IsLoaded(string alias)
        {
            AdColonyVideo wrapper;
            if(_videos.TryGetValue(alias, out wrapper))
            {
                return wrapper.IsLoaded;
            }

            return false;
        }

        /// <summary>
        /// Drops repeated zone IDs and keeps first-seen order, because a shared instance appears in
        /// Values once per alias.
        /// </summary>
        private string[] GetZoneIds()
        {
            Dictionary<string, AdColonyVideo>.ValueCollection wrappers = _videos.Values;
            List<string> totalIds = new List<string>();
            foreach(AdColonyVideo video in wrappers)
            {
                string id = video.ZoneID;
                if(!totalIds.Contains(id))
                {  
                    totalIds.Add(id);
                    Debug.Log("ZoneId: " + video.ZoneID); 
                }
            }

            return totalIds.ToArray();
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null event.
        /// </summary>
        public event Action<AdResult> OnVideoShowResult = (AdResult a) => {};
    }
}
