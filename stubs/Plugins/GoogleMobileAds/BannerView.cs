// Stands in for the Google Mobile Ads (AdMob) plug-in: a banner; a load request loads, and its callbacks come on the engine loop.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private bool _destroyed;

		public BannerView(string inAdUnitId, AdSize inAdSize, AdPosition inPosition)
		{
		}

		public void LoadAd(AdRequest inRequest)
		{
			EngineLoop.Post(() =>
			{
				if (!_destroyed && OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// Nothing is drawn; showing and hiding change nothing that the game reads.
		/// </summary>
		public void Show()
		{
		}

		public void Hide()
		{
		}

		public void Destroy()
		{
			_destroyed = true;
		}
	}
}
