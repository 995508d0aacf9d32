/*
 * Manages network ads. GoogleMobileAdsManager stores ad SDK
 * callbacks as flags and raises them as events from FrameUpdate, which also schedules
 * rewarded-video loads.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;
using UnityEngine;

/// <summary>
/// Ad SDK handlers only set flags or fields. FrameUpdate, called by the owner every frame, raises
/// the public events, so subscribers run inside the game's update. LoadBannerAndInterstitial must
/// run before any banner method, because _bannerView is created only in RequestBanner.
/// </summary>
public class GoogleMobileAdsManager
{
	public EventHandler OnVideoRewarded;
	public EventHandler OnVideoLoaded;
	public VideoFailedToLoadHandler OnVideoFailedToLoad;
	public EventHandler OnVideoOpening;
	public EventHandler OnVideoClosed;
	public EventHandler OnInterstitialAboutToOpen;
	public EventHandler OnInterstitialClosed;
	public EventHandler OnBannerLoaded;

	/// <summary>
	/// Idle, then Loading after LoadRewardVideo, then Loaded; the failed-load and closed handlers
	/// both return it to Idle.
	/// </summary>
	private enum RewardVideoStatus
	{
		Idle,
		Loading,
		Loaded,
	};

	private BannerView _bannerView;
	private InterstitialAd _interstitial;
	private RewardBasedVideoAd _rewardVideo;

	private string _bannerUnitId;
	private string _interstitialUnitId;
	private string _rewardVideoUnitId;
	private string _vunglePlacementId;
	private float _rewardedVideoInterval;
	/// <summary>
	/// A Time.time value in seconds; it starts at zero, so the first online FrameUpdate loads a
	/// rewarded video.
	/// </summary>
	private float _nextRewardVideoLoadTime;

	private bool _failedToLoadAd;
	private bool _bannerAvailable;
	private bool _videoViewRewarded;

	private bool _justOpenedRewardVideo;
	private bool _justLoadedRewardVideo;

	private AdRequestError _videoFailedError;
	private bool _justFailedToLoadRewardVideo;

	private bool _justClosededRewardVideo;
	private bool _justClosedInterstitial;

	private RewardVideoStatus _rewardVideoState;
	private const float REWARD_VIDEO_FAILED_INTERVAL = 30.0f;
	
	/// <summary>
	/// Substrings searched for in the SDK failure message to pick an AdRequestError.
	/// </summary>
	private const string ERROR_CODE_INTERNAL_ERROR = "Internal error";
	private const string ERROR_CODE_INVALID_REQUEST = "Invalid request";
	private const string ERROR_CODE_NETWORK_ERROR = "Network Error";
	private const string ERROR_CODE_NO_FILL = "No fill";

	private string _adsExtraUserTag;

	/// <summary>
	/// inParameters must not be null. The interval entry must hold a boxed float, because the
	/// unboxing cast throws on any other numeric type. Missing ID keys are reported through
	/// GameClass.HandleError and the built-in IDs are used instead.
	/// </summary>
	public GoogleMobileAdsManager (string inUserTag, Dictionary<string, object> inParameters)
	{
		_adsExtraUserTag = inUserTag;
		_rewardedVideoInterval = 180;
		if (inParameters.ContainsKey ("rewardedVideoInterval"))
		{
			_rewardedVideoInterval = (float)inParameters["rewardedVideoInterval"];
		}

		//Android
		_bannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
		_interstitialUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
		if (inParameters.ContainsKey ("AdMobRewardVideoUnitIdAndroid"))
		{
			_rewardVideoUnitId = (string)inParameters["AdMobRewardVideoUnitIdAndroid"];
		} else {
			GameClass.HandleError ("inParameters key: \"AdMobRewardVideoUnitIdAndroid\" not found. Defaulting to live Android Ad unit ID.", true);
			_rewardVideoUnitId = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID";
		}

		if (inParameters.ContainsKey ("VunglePlacementIdAndroid"))
		{
			_vunglePlacementId = (string)inParameters["VunglePlacementIdAndroid"];
		} else {
			GameClass.HandleError ("inParameters key: \"VunglePlacementIdAndroid\" not found. Defaulting to live Android Vungle Placement ID.", true);
			_vunglePlacementId = "YOUR_VUNGLE_PLACEMENT_ID";
		}

		_rewardVideo = RewardBasedVideoAd.Instance;
		_rewardVideo.OnAdLoaded += HandleRewardVideoLoaded;
		_rewardVideo.OnAdFailedToLoad += HandleRewardVideoFailedToLoad;
		_rewardVideo.OnAdOpening += HandleRewardVideoOpened;
		_rewardVideo.OnAdStarted += HandleRewardVideoStarted;
		_rewardVideo.OnAdRewarded += HandleRewardVideoRewarded;
		_rewardVideo.OnAdClosed += HandleRewardVideoClosed;
		_rewardVideo.OnAdLeavingApplication += HandleRewardVideoLeftApplication;
	}

	/// <summary>
	/// The banner is requested at the bottom and hidden right away, so it loads without appearing
	/// until BannerShow.
	/// </summary>
	public void LoadBannerAndInterstitial ()
	{
		RequestBanner (AdPosition.Bottom);
		BannerHide ();
		RequestInterstitial ();
	}

	/// <summary>
	/// Each flag is raised as its event and then cleared, so every callback produces exactly one
	/// event. A new rewarded-video load is considered only in frames where no opening is being
	/// handled.
	/// </summary>
	public void FrameUpdate (bool inIsOnline)
	{
		if (_videoViewRewarded == true)
		{
			if (OnVideoRewarded != null)
			{
				OnVideoRewarded (this, EventArgs.Empty);
			}
			_videoViewRewarded = false;
		}

		if (_justLoadedRewardVideo == true)
		{
			if (OnVideoLoaded != null)
			{
				OnVideoLoaded (this, EventArgs.Empty);
			}
			_justLoadedRewardVideo = false;
		}

		if (_justFailedToLoadRewardVideo == true)
		{
			if (OnVideoFailedToLoad != null)
			{
				OnVideoFailedToLoad (_videoFailedError);
			}
			_justFailedToLoadRewardVideo = false;
		}

		if (_justOpenedRewardVideo == true)
		{
			// Opening a video delays the next load; with the default 180-second interval, a video
			// opened at Time.time 100 allows the next load after 280.
			_nextRewardVideoLoadTime = Time.time + _rewardedVideoInterval;
			if (OnVideoOpening != null)
			{
				OnVideoOpening (this, EventArgs.Empty);
			}
			_justOpenedRewardVideo = false;
		} else if (inIsOnline == true && Time.time > _nextRewardVideoLoadTime && _rewardVideoState == RewardVideoStatus.Idle) {
			LoadRewardVideo ();
		}

		if (_justClosededRewardVideo == true)
		{
			_justClosededRewardVideo = false;
			if (OnVideoClosed != null)
			{
				OnVideoClosed (this, EventArgs.Empty);
			}
		}

		if (_justClosedInterstitial == true)
		{
			_justClosedInterstitial = false;
			if (OnInterstitialClosed != null)
			{
				OnInterstitialClosed (this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Every request carries Vungle mediation extras with the user tag and a single placement ID.
	/// </summary>
	private AdRequest createAdRequest (bool inIncludeTestDevices = true, Gender inGender = Gender.Unknown, bool inForChild = false, string inKeyword = "")
	{
		AdRequest.Builder requestBuilder = new AdRequest.Builder();
		
//		Vungle, hooks up the vungle video ad network, one of many available video ad networks.
		VungleRewardedVideoMediationExtras vungleExtras = new VungleRewardedVideoMediationExtras ();
		vungleExtras.SetUserId (_adsExtraUserTag);
		vungleExtras.SetAllPlacements (new string[]{ _vunglePlacementId });

		requestBuilder
			.AddKeyword (inKeyword)
			.SetGender (inGender)
			.TagForChildDirectedTreatment (inForChild)
			.AddMediationExtras (vungleExtras);

		return requestBuilder.Build ();
	}

	/// <summary>
	/// The view is created and subscribed only once; later calls reload only while no banner is
	/// available.
	/// </summary>
	private void RequestBanner (AdPosition inPos = AdPosition.Bottom)
	{
		if (_bannerView == null)
		{
			_bannerView = new BannerView (_bannerUnitId, AdSize.SmartBanner, inPos);
			_bannerView.OnAdLoaded += HandleBannerAdLoaded;
			_bannerView.OnAdFailedToLoad += HandleBannerAdFailedToLoad;
			_bannerView.OnAdLoaded += HandleBannerAdOpened;
			_bannerView.OnAdClosed += HandleBannerAdClosed;
			_bannerView.OnAdLeavingApplication += HandleBannerAdLeftApplication;
		}
		if (_bannerAvailable == false)
		{
			BannerLoadAd ();
		}
	}

	/// <summary>
	/// Both flags are cleared before loading; the loaded or failed handler sets them again.
	/// </summary>
	public void BannerLoadAd ()
	{
		_bannerAvailable = false;
		_failedToLoadAd = false;
		_bannerView.LoadAd (createAdRequest ());
	}

	public void BannerShow ()
	{
		_bannerView.Show ();
	}

	public void BannerHide ()
	{
		_bannerView.Hide ();
	}

	public void BannerDestroy ()
	{
		if (_bannerView != null)
		{
			_bannerView.Destroy ();
		}
	}

	public bool IsBannerAvailable ()
	{
		return _bannerAvailable;
	}

	public bool BannerFailedToLoad ()
	{
		return _failedToLoadAd;
	}

	/// <summary>
	/// An interstitial object serves one showing, so each request destroys the previous one and
	/// builds a fresh one with its own subscriptions.
	/// </summary>
	public void RequestInterstitial ()
	{
		if (_interstitial != null)
		{
			_interstitial.Destroy ();
			_interstitial = null;
		}
		_interstitial = new InterstitialAd (_interstitialUnitId);
		_interstitial.OnAdLoaded += HandleInterstitialLoaded;
		_interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		_interstitial.OnAdOpening += HandleInterstitialOpened;
		_interstitial.OnAdClosed += HandleInterstitialClosed;
		_interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		_interstitial.LoadAd (createAdRequest ());
	}

	/// <summary>
	/// Nothing is raised or shown when no interstitial has loaded.
	/// </summary>
	public void ShowInterstitial ()
	{
		if (IsInterstitialAvailable ())
		{
			if (OnInterstitialAboutToOpen != null)
			{
				OnInterstitialAboutToOpen (this, EventArgs.Empty);
			}
			_interstitial.Show ();
		}
	}

	public bool IsInterstitialAvailable ()
	{
		return _interstitial != null && _interstitial.IsLoaded ();
	}

	/// <summary>
	/// Bypasses the interval and the online check, but never starts a second load while one is
	/// loading or loaded.
	/// </summary>
	public void ForceLoadRewardVideo ()
	{
		if (_rewardVideoState == RewardVideoStatus.Idle)
		{
			LoadRewardVideo ();
		}
	}

	private void LoadRewardVideo ()
	{
		_videoFailedError = AdRequestError.UNKNOWN;
		_rewardVideoState = RewardVideoStatus.Loading;
		_rewardVideo.LoadAd (createAdRequest (false), _rewardVideoUnitId);
	}

	/// <summary>
	/// Checks the SDK's own loaded flag rather than _rewardVideoState.
	/// </summary>
	public void RewardVideoShow ()
	{
		if (_rewardVideo.IsLoaded ())
		{
			_rewardVideo.Show ();
		}
	}

	public bool RewardVideoAvailable ()
	{
		return (_rewardVideoState == RewardVideoStatus.Loaded);
	}

	public RewardBasedVideoAd RewardVideo
	{
		get {
			return _rewardVideo;
		}
	}


	/// <summary>
	/// OnBannerLoaded is raised with null arguments, directly from the SDK callback rather than
	/// through FrameUpdate.
	/// </summary>
	public void HandleBannerAdLoaded (object sender, EventArgs args)
	{
		_bannerAvailable = true;
		_failedToLoadAd = false;
		if (OnBannerLoaded != null)
		{
			OnBannerLoaded (this, null);
		}
	}

	public void HandleBannerAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		_failedToLoadAd = true;
	}

	public void HandleBannerAdOpened (object sender, EventArgs args)
	{

	}

	public void HandleBannerAdClosed (object sender, EventArgs args)
	{

	}

	public void HandleBannerAdLeftApplication (object sender, EventArgs args)
	{

	}

	public void HandleInterstitialLoaded (object sender, System.EventArgs args)
	{
	}

	public void HandleInterstitialFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
	}

	public void HandleInterstitialOpened (object sender, System.EventArgs args)
	{
	}

	/// <summary>
	/// Preloads the next interstitial at once; OnInterstitialClosed itself waits for the next
	/// FrameUpdate.
	/// </summary>
	public void HandleInterstitialClosed (object sender, System.EventArgs args)
	{
		_justClosedInterstitial = true;
		RequestInterstitial ();
	}

	public void HandleInterstitialLeftApplication (object sender, System.EventArgs args)
	{
	}

	#region IRewardBasedVideoAdListeners implementation

	public void HandleRewardVideoLoaded (object sender, System.EventArgs args)
	{
		_rewardVideoState = RewardVideoStatus.Loaded;
		_justLoadedRewardVideo = true;
	}

	/// <summary>
	/// Adds 30 seconds to the scheduled load time, not to the current time; after an opening at 100
	/// with a 180-second interval, a failure moves the next load from 280 to 310.
	/// </summary>
	public void HandleRewardVideoFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		_nextRewardVideoLoadTime += REWARD_VIDEO_FAILED_INTERVAL;
		_rewardVideoState = RewardVideoStatus.Idle;
		_justFailedToLoadRewardVideo = true;
		_videoFailedError = AdRequestError.UNKNOWN;
		if (args != null) {
			string reason = args.Message;
			if (!string.IsNullOrEmpty (reason)) {
				// The first matching substring wins; an unmatched or empty message leaves UNKNOWN.
				if (reason.Contains (ERROR_CODE_INTERNAL_ERROR)) {
					_videoFailedError = AdRequestError.INTERNAL_ERROR;
				} else if (reason.Contains (ERROR_CODE_INVALID_REQUEST)) {
					_videoFailedError = AdRequestError.INVALID_REQUEST;
				} else if (reason.Contains (ERROR_CODE_NETWORK_ERROR)) {
					_videoFailedError = AdRequestError.NETWORK_ERROR;
				} else if (reason.Contains (ERROR_CODE_NO_FILL)) {
					_videoFailedError = AdRequestError.NO_FILL;
				}
			}
		}
	}

	public void HandleRewardVideoOpened (object sender, System.EventArgs args)
	{
		_justOpenedRewardVideo = true;
	}

	public void HandleRewardVideoStarted (object sender, System.EventArgs args)
	{
	}

	/// <summary>
	/// Returning to Idle lets FrameUpdate start the next load once the interval has passed.
	/// </summary>
	public void HandleRewardVideoClosed (object sender, System.EventArgs args)
	{
		_rewardVideoState = RewardVideoStatus.Idle;
		_justClosededRewardVideo = true;
	}

	public void HandleRewardVideoRewarded (object sender, Reward args)
	{
		_videoViewRewarded = true;
	}

	public void HandleRewardVideoLeftApplication (object sender, System.EventArgs args)
	{
	}
	
	#endregion
}
