/*
 * Wraps the Chartboost SDK as an ad source that offers interstitials and videos under configured
 * aliases. The constructor maps each alias in the settings to a wrapper for one placement, then
 * starts connecting. The SDK's static didInitialize event sets the connected flag, and when
 * preload was requested it also caches every placement. A waiting coroutine gives up after a
 * timeout. A Show call made before a successful connection retries the connection and returns
 * false. Show results come back through events that carry the alias that was shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChartboostSDK;
using UnityEngine;


namespace Cyvatix.Ad.ChartboostAd
{
	public class ChartboostWrapper : AdWrapper, IInterstitial, IVideo
	{
		/// <summary>
		/// Both events start with an empty handler, so raising them with no subscribers does not
		/// throw.
		/// </summary>
		public event Action<AdResult> OnInterstitialShowResult       = a => { };

		public event Action<AdResult> OnVideoShowResult              = a => { };

		private Dictionary<string, ChratboostInterstitial> _interstitials;
		private Dictionary<string, ChartboostVideo>        _videos;

		private ChartboostSettings       _settings;
		private Chartboost               _instance;
		private bool                     _isConnected;
		private bool                     _isConnecting;
		private bool                     _withPreload;

		public ChartboostWrapper(ChartboostSettings settings, bool withPreload)
		{
			_isConnected = false;
			_settings    = settings;
			_withPreload = withPreload;

			InitialiseInterstitials();
			InitialiseVideos();

			Connect();
		}

		private static CBLocation ConvertLocation(string location)
		{
			return CBLocation.locationFromName(location);
		}

		/// <summary>
		/// An alias whose location matches an already created wrapper, compared with ==, reuses
		/// that wrapper. Two aliases on one location therefore share load state and the stored
		/// callback. A repeated alias is logged, and its first entry is kept.
		/// </summary>
		private void InitialiseInterstitials()
		{
			_interstitials = new Dictionary<string, ChratboostInterstitial>();
			List<Interstitial> interstitials = _settings.Interstitials;
			foreach (Interstitial i in interstitials)
			{
				string    alias     = i.Alias;
				string    strPoint  = i.Location;
				CBLocation cbPoint   = ConvertLocation(strPoint);
				ChratboostInterstitial intWrapper = FindInterstitialWrapper(cbPoint);

				if (intWrapper == null)
				{
					intWrapper = new ChratboostInterstitial(cbPoint);
				}

				if (!_interstitials.ContainsKey(alias))
				{
					_interstitials.Add(alias, intWrapper);
				}
				else
				{
					Debug.LogWarning("[ChartboostWrapper]: попытка добавить уже настроенный полноэкранный alias: " + alias);
				}
			}
		}

		private void InitialiseVideos()
		{
			_videos = new Dictionary<string, ChartboostVideo>();
			List<Video> videos = _settings.Videos;
			foreach (Video v in videos)
			{
				string    alias     = v.Alias;
				string    strPoint  = v.Location;
				CBLocation cbPoint   = ConvertLocation(strPoint);
				ChartboostVideo videoWrapper = FindVideoWrapper(cbPoint);

				if (videoWrapper == null)
				{
					videoWrapper = new ChartboostVideo(cbPoint);
				}

				if (!_videos.ContainsKey(alias))
				{
					_videos.Add(alias, videoWrapper);
				}
				else
				{
					Debug.LogWarning("[ChartboostWrapper]: попытка добавить уже настроенный видео alias: " + alias);
				}
			}
		}

		/// <summary>
		/// When the device reports no network, this only logs an error; the next Show call tries
		/// again. _isConnecting stops a second call from subscribing OnConnect twice while the SDK
		/// is still initialising.
		/// </summary>
		private void Connect()
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.LogError("[Chartboost]: Сеть не доступна.");
				return;
			}

			if (!_isConnecting)
			{
				_isConnecting = true;
				// The handler is attached before the SDK object is created, so a result raised
				// during creation is still received.
				Chartboost.didInitialize += OnConnect;

				// Задает компонент обертки.
				_instance = Chartboost.CreateWithAppId(_settings.AppID, _settings.AppSignature);
				_instance.StartCoroutine(ConnectRoutine());
			}
		}

		/// <summary>
		/// Polls once a second while a connection is pending, and OnConnect clearing _isConnecting
		/// ends the loop. After AdManager.CONNECTION_TIMEOUT polls it unsubscribes, so a later init
		/// result is ignored; with a timeout of 10, that is about ten seconds.
		/// </summary>
		private IEnumerator ConnectRoutine()
		{
			int attempt = 0;
			while (_isConnecting)
			{
				// Таймаут.
				if (attempt >= AdManager.CONNECTION_TIMEOUT)
				{
					_isConnecting = false;
					Chartboost.didInitialize -= OnConnect;
					Debug.LogWarning("[Chartboost]: Истекло время ожидания подключения.");
					yield break;
				}

				attempt++;
				yield return new WaitForSeconds(1);
			}
		}

		/// <summary>
		/// Unsubscribes itself first, so it handles one result per connection attempt. A false
		/// result leaves _isConnected false, and the next Show call reconnects.
		/// </summary>
		private void OnConnect(bool result)
		{
			Chartboost.didInitialize -= OnConnect;
			_isConnecting             = false;
			_isConnected              = result;

			// Подключение успешно.
			if (result)
			{
				Debug.LogWarning("[Chartboost]: Подключение успешно.");
				if (_withPreload)
				{
					Preload();
				}
			}
		}

		/// <summary>
		/// Loads every dictionary value. An interstitial shared by several aliases is asked more
		/// than once, but its Load ignores calls while it is loading or already cached.
		/// </summary>
		private void Preload()
		{
			// Кэшируем всю рекламу.
			foreach (KeyValuePair<string, ChratboostInterstitial> pair in _interstitials)
			{
				pair.Value.Load();
			}

			foreach (KeyValuePair<string, ChartboostVideo> pair in _videos)
			{
				pair.Value.Load();
			}
		}

		#region Interstetial

		/// <summary>
		/// Returns true only when a cached ad was asked to show. An unknown alias returns false. A
		/// known but uncached alias starts loading and returns false, so a later call can succeed.
		/// </summary>
		public bool ShowInterstitial(string alias)
		{
			if (!_isConnected)
			{
				Connect();
				return false;
			}

			ChratboostInterstitial inter;
			if (_interstitials.TryGetValue(alias, out inter))
			{
				if (inter.IsLoaded)
				{
					// The lambda captures the alias, so a wrapper shared by several aliases
					// reports the alias used in this call.
					inter.Show(x => InterstitialShowResult(alias, x));
					return true;
				}

				inter.Load();
			}

			return false;
		}

		public string[] GetInterstitialAliases()
		{
			if (_interstitials != null && _interstitials.Count > 0)
			{
				Dictionary<string, ChratboostInterstitial>.KeyCollection keys = _interstitials.Keys;
				return keys.ToArray();
			}

			return new string[0];
		}

		/// <summary>
		/// Linear search over the wrappers created so far; null means no placement matched, and the
		/// caller then creates a new wrapper.
		/// </summary>
		private ChratboostInterstitial FindInterstitialWrapper(CBLocation placement)
		{
			ChratboostInterstitial result = null;

			foreach (KeyValuePair<string, ChratboostInterstitial> pair in _interstitials)
			{
				result = pair.Value;
				if (result.Placement == placement)
				{
					return result;
				}
			}

			return null;
		}

		private void InterstitialShowResult(string alias, ShowResult result)
		{
			this.OnInterstitialShowResult(new AdResult(alias, result));
		}

		#endregion

		#region Video

		public bool ShowVideo(string alias)
		{
			if (!_isConnected)
			{
				Connect();
				return false;
			}

			ChartboostVideo video;
			if (_videos.TryGetValue(alias, out video))
			{
				if (video.IsLoaded)
				{
					// OnResult будет вызван только при показе видео.
					video.Show(x => VideoShowResult(alias, x));
					return true;
				}

				video.Load();
			}

			// Видео не настроено.
			return false;
		}

		public string[] GetVideoAliases()
		{
			if (_videos != null && _videos.Count > 0)
			{
				Dictionary<string, ChartboostVideo>.KeyCollection keys = _videos.Keys;
				return keys.ToArray();
			}

			return new string[0];
		}

		private ChartboostVideo FindVideoWrapper(CBLocation placement)
		{
			ChartboostVideo result = null;

			foreach (KeyValuePair<string, ChartboostVideo> pair in _videos)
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

		/// <summary>
		/// Looks only in the video map, so an interstitial alias gives false.
		/// </summary>
		public bool IsLoaded(string alias)
		{
			ChartboostVideo video;
			if (_videos.TryGetValue(alias, out video))
			{
				return video.IsLoaded;
			}

			return false;
		}

		#endregion
	}
}
