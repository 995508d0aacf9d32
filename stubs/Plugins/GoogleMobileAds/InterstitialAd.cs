// Stands in for the Google Mobile Ads (AdMob) plug-in: a full-screen ad; a load request loads, showing opens and closes it
// at once, and its callbacks come on the engine loop.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private bool _loaded;
		private bool _destroyed;

		public InterstitialAd(string inAdUnitId)
		{
		}

		public void LoadAd(AdRequest inRequest)
		{
			EngineLoop.Post(() =>
			{
				if (_destroyed)
				{
					return;
				}
				_loaded = true;
				if (OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return _loaded && !_destroyed;
		}

		/// <summary>
		/// An interstitial shows once; it does nothing unless loaded.
		/// </summary>
		public void Show()
		{
			if (!IsLoaded())
			{
				return;
			}
			_loaded = false;
			EngineLoop.Post(() =>
			{
				if (_destroyed)
				{
					return;
				}
				if (OnAdOpening != null)
				{
					OnAdOpening(this, EventArgs.Empty);
				}
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}

		public void Destroy()
		{
			_destroyed = true;
			_loaded = false;
		}
	}
}
