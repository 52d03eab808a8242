/*
 * Shows one Unity Ads placement and converts the SDK's result to the shared ShowResult, passing it
 * to the callback given to Show.
 */
using System;

namespace Cyvatix.Ad.UnityAd
{
	public class UnityAdsVideo
	{
		private Action<ShowResult> _showCallback;
		private string                  _placement;

		public UnityAdsVideo(string placement)
		{
			this._placement = placement;
		}

		public string Placement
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
				return UnityEngine.Advertisements.Advertisement.IsReady(this.Placement);
			}
		}

		public void Show(Action<ShowResult> callback)
		{
			_showCallback = callback;
			UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
			options.resultCallback = OnResult;
			UnityEngine.Advertisements.Advertisement.Show(Placement, options);
		}

		/// <summary>
		/// Failed maps to Fail, Skipped to Skip and Finished to Success; any other value keeps the
		/// Fail default.
		/// </summary>
		private void OnResult(UnityEngine.Advertisements.ShowResult unityResult)
		{
			ShowResult result = ShowResult.Fail;
			switch (unityResult)
			{
				case UnityEngine.Advertisements.ShowResult.Failed:
					result = ShowResult.Fail;
					break;
				case UnityEngine.Advertisements.ShowResult.Skipped:
					result = ShowResult.Skip;
					break;
				case UnityEngine.Advertisements.ShowResult.Finished:
					result = ShowResult.Success;
					break;
			}

			OnCallback(result);
		}

		/// <summary>
		/// The callback is cleared before it runs, so a Show started from inside it keeps its own
		/// callback.
		/// </summary>
		private void OnCallback(ShowResult result)
		{
			var callback       = this._showCallback;
			this._showCallback = null;
			callback(result);
		}
	}
}
