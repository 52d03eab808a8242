/*
 * Tracks one Chartboost interstitial placement. It asks the SDK to cache the ad, shows it, and
 * turns the SDK's static close and dismiss events into a single ShowResult for the caller. The SDK
 * events fire for every location, so each handler checks the placement and removes itself after
 * the first matching event.
 */
using System;
using ChartboostSDK;
using UnityEngine;

namespace Cyvatix.Ad.ChartboostAd
{

	public class ChratboostInterstitial
	{
		private Action<ShowResult> _showCallback;
		private CBLocation         _placement;
		private bool               _isLoading;

		public ChratboostInterstitial(CBLocation placement)
		{
			this._placement = placement;
		}

		public CBLocation Placement
		{
			get
			{
				return this._placement;
			}
		}

		public bool IsLoaded
		{
			get
			{
				return Chartboost.hasInterstitial(this.Placement);
			}
		}

		/// <summary>
		/// _isLoading stops the cache handlers from being subscribed twice while a request is
		/// pending; nothing happens when the ad is already cached.
		/// </summary>
		public void Load()
		{
			if (!this._isLoading && !this.IsLoaded)
			{
				this._isLoading = true;
				Chartboost.didCacheInterstitial       += OnLoaded;
				Chartboost.didFailToLoadInterstitial  += OnLoadingFail;
				Chartboost.cacheInterstitial(this.Placement);
			}
		}

		/// <summary>
		/// The handlers added here are removed when this placement is closed or dismissed, and
		/// before they are added again. A second Show replaces the stored callback.
		/// </summary>
		public void Show(Action<ShowResult> callback)
		{
			Chartboost.didCloseInterstitial        -= OnShowed;
			Chartboost.didDismissInterstitial      -= OnDissmiss;
			Chartboost.didCloseInterstitial        += OnShowed;
			Chartboost.didDismissInterstitial      += OnDissmiss;
			this._showCallback                      = callback;
			Chartboost.showInterstitial(this.Placement);
		}

		private void OnLoadingFail(CBLocation location, CBImpressionError error)
		{
			if (this.Placement == location)
			{
				_isLoading = false;
				Chartboost.didCacheInterstitial       -= OnLoaded;
				Chartboost.didFailToLoadInterstitial  -= OnLoadingFail;
				Debug.LogWarningFormat("[Chartboost]: Ошибка загрузки. Ошибка: {0}. Placement: {1} ", error.ToString(), this._placement);
			}
		}

		private void OnLoaded(CBLocation location)
		{
			if (this.Placement == location)
			{
				_isLoading = false;
				Chartboost.didCacheInterstitial       -= OnLoaded;
				Chartboost.didFailToLoadInterstitial  -= OnLoadingFail;
			}
		}

		/// <summary>
		/// A dismiss reports Skip and does not start a new cache request.
		/// </summary>
		private void OnDissmiss(CBLocation location)
		{
			if(this.Placement == location)
			{
				Chartboost.didCloseInterstitial -= OnShowed;
				Chartboost.didDismissInterstitial -= OnDissmiss;
				this.OnCallback(ShowResult.Skip);
			}
		}

		/// <summary>
		/// A close starts caching the next ad before reporting Success, so the reload is requested
		/// before the callback runs.
		/// </summary>
		void OnShowed(CBLocation location)
		{
			if (this.Placement == location)
			{
				Chartboost.didCloseInterstitial -= this.OnShowed;
				Chartboost.didDismissInterstitial -= this.OnDissmiss;
				Load();
				this.OnCallback(ShowResult.Success);
			}
		}

		/// <summary>
		/// The stored callback is cleared before it is invoked, so a Show made inside the callback
		/// keeps its new callback.
		/// </summary>
		private void OnCallback(ShowResult result)
		{
			var callback       = this._showCallback;
			this._showCallback = null;
			callback(result);
		}
	}
}
