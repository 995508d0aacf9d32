using System.Collections.Generic;

/// <summary>
/// The game's ads manager: GoogleMobileAdsManager plus the single instance the game reaches
/// through Obj, interstitials shown when loaded and requested otherwise, rewarded videos shown
/// only when loaded and within the daily limit, and a note of a failed video load while the
/// storage permission is missing. Its FrameUpdate(isOnline) must run every frame.
/// </summary>
public class AdsManager : GoogleMobileAdsManager
{
	public static AdsManager Obj;

	/// <summary>
	/// Set when a rewarded video fails to load while the storage permission, which some ad networks
	/// need to keep their videos, is not granted; cleared by the next successful load.
	/// </summary>
	public static bool DidVideoAdsFailPotentiallyCuzOfPermissions;

	public AdsManager(string inUserTag, Dictionary<string, object> inParameters)
		: base(inUserTag, inParameters)
	{
		Obj = this;
		OnVideoFailedToLoad += VideoFailedHandler;
		OnVideoLoaded += delegate { DidVideoAdsFailPotentiallyCuzOfPermissions = false; };
	}

	private void VideoFailedHandler(AdRequestError inError)
	{
		if (!NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
		{
			DidVideoAdsFailPotentiallyCuzOfPermissions = true;
		}
	}

	/// <summary>
	/// Shows a loaded interstitial and returns true; otherwise requests one and returns false.
	/// </summary>
	public bool ShowOrRequestInterstitial()
	{
		if (IsInterstitialAvailable())
		{
			ShowInterstitial();
			return true;
		}
		RequestInterstitial();
		return false;
	}

	/// <summary>
	/// Shows the rewarded video only when one has loaded and today's limit is not reached.
	/// </summary>
	public void TryShowRewardVideo()
	{
		if (RewardVideoAvailable() && !GameClass.Obj.HaveMaximumDailyRewardedAdsBeenShown)
		{
			RewardVideoShow();
		}
	}
}
