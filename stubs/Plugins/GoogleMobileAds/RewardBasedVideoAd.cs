// Stands in for the Google Mobile Ads (AdMob) plug-in: the rewarded video; a load request loads, showing opens, starts,
// rewards and closes it at once, and its callbacks come on the engine loop.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class RewardBasedVideoAd
	{
		private static readonly RewardBasedVideoAd _instance = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private bool _loaded;

		private RewardBasedVideoAd()
		{
		}

		public static RewardBasedVideoAd Instance
		{
			get { return _instance; }
		}

		public void LoadAd(AdRequest inRequest, string inAdUnitId)
		{
			EngineLoop.Post(() =>
			{
				_loaded = true;
				if (OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		/// <summary>
		/// A loaded video shows once; it does nothing unless loaded.
		/// </summary>
		public void Show()
		{
			if (!_loaded)
			{
				return;
			}
			_loaded = false;
			EngineLoop.Post(() =>
			{
				if (OnAdOpening != null)
				{
					OnAdOpening(this, EventArgs.Empty);
				}
				if (OnAdStarted != null)
				{
					OnAdStarted(this, EventArgs.Empty);
				}
				if (OnAdRewarded != null)
				{
					OnAdRewarded(this, new Reward());
				}
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}
	}
}
