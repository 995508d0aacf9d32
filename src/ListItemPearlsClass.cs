/*
 * Pearl store row that is either a priced pack or a free entry that plays a rewarded video.
 * SetupListItemUsingType picks the mode from the data type. Video mode subscribes to the ads
 * manager's events, routes the button's ripple end to OnRewardVideoListItemTriggered and replaces
 * the price with a video badge. CurrentVideoStatus derives the state from the daily cap, a storage
 * permission check and ad availability, and RefreshRewardVideoButton turns that state into
 * interactability and a status text. In video mode, FadeIn refreshes the row instead of running
 * the base fade-in.
 */
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

public class ListItemPearlsClass : ListItemPremiumBaseClass
{
    [SerializeField] private Text _randomColorsText;

    private RipplingButtonClass _ripplingButton;
    [SerializeField] private Image _videoAds;

    private bool _isRewardVideoItem;

    private enum VideoStatus
    {
        READY_TO_WATCH,
        WAITING_FOR_VIDEO,
        MAX_VIDEOS_WATCHED,
        PERMISSIONS_REQUIRED
    }

    /// <summary>
    /// Checks run in priority order: the daily cap comes before a missing permission, which comes
    /// before availability. With the cap reached and the permission missing, the result is still
    /// MAX_VIDEOS_WATCHED. Missing permission counts only after an ad failure flagged as possibly
    /// permission-related.
    /// </summary>
    private VideoStatus CurrentVideoStatus
    {
        get
        {
            if (GameClass.Obj.HaveMaximumDailyRewardedAdsBeenShown)
            {
                return VideoStatus.MAX_VIDEOS_WATCHED;
            }

            if (AdsManager.DidVideoAdsFailPotentiallyCuzOfPermissions &&
                !NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
            {
                return VideoStatus.PERMISSIONS_REQUIRED;
            }

            return AdsManager.Obj.RewardVideoAvailable() ? VideoStatus.READY_TO_WATCH : VideoStatus.WAITING_FOR_VIDEO;
        }
    }

    private RipplingButtonClass RipplingButton
    {
        get
        {
            // The component is looked up on first use and then cached.
            if (_ripplingButton == null) { _ripplingButton = GetComponent<RipplingButtonClass>(); }
            return _ripplingButton;
        }
    }

    private bool IsVideoButtonActive(VideoStatus inVideoStatus)
    {
        // PERMISSIONS_REQUIRED counts as active, so the player can tap to be asked for the
        // permission.
        return (inVideoStatus != VideoStatus.MAX_VIDEOS_WATCHED) && (inVideoStatus != VideoStatus.WAITING_FOR_VIDEO);
    }

    protected override Sprite DefaultSprite()
    {
        return AssetBundleManager.LoadSprite("zkassets", "pearls-smallHandful");
    }

    protected override void SetupListItemUsingType(ListItemDataPremiumClass inData)
    {
        _randomColorsText.gameObject.SetActive(false);

        // incentivisedAds marks the free video entry; every other type is set up as a priced pack.
        if (inData.Type == "incentivisedAds")
        {
            _isRewardVideoItem = true;

            // Every ad lifecycle event refreshes the button. Only the opening event forces the
            // waiting state, since that video is already in use. Removing before adding keeps each
            // handler subscribed once if setup runs again; OnDestroy removes them.
            AdsManager.Obj.OnVideoLoaded -= VideoLoadedHandler;
            AdsManager.Obj.OnVideoLoaded += VideoLoadedHandler;
            AdsManager.Obj.OnVideoOpening -= VideoOpeningHandler;
            AdsManager.Obj.OnVideoOpening += VideoOpeningHandler;
            AdsManager.Obj.OnVideoClosed -= VideoClosedHandler;
            AdsManager.Obj.OnVideoClosed += VideoClosedHandler;
            AdsManager.Obj.OnVideoRewarded -= VideoRewardedHandler;
            AdsManager.Obj.OnVideoRewarded += VideoRewardedHandler;

            RipplingButton.RippleEndEvent = OnRewardVideoListItemTriggered;

            _videoAds.gameObject.SetActive(true);
            _localPrice.gameObject.SetActive(false);
            _textLongDescription.gameObject.SetActive(false);

            _textName.text = lib.locale.Loc.T("Earn Pearls", "IDS_INFO_PANEL_EARN_PEARLS");
            _textDescription.text = "(" + lib.locale.Loc.T("Watch videos", "IDS_INFO_PANEL_EARN_PEARLS_DESCRIPTION") + ")";

            AdsManager.Obj.OnVideoFailedToLoad -= RewardVideoFailedToLoadHandler;
            AdsManager.Obj.OnVideoFailedToLoad += RewardVideoFailedToLoadHandler;
        }
        else
        {
            // Packs that carry a koi pattern id also show the random colour tag.
            if (inData.KoiPatternId != null)
            {
                _randomColorsText.text = lib.locale.Loc.T("Random Colour", "IDS_RANDOM_COLOUR");
                _randomColorsText.gameObject.SetActive(true);
            }

            base.SetupListItemUsingType(inData);
        }
    }

    private void RefreshRewardVideoButton(bool inForceToWait)
    {
        VideoStatus videoStatus;
        if (inForceToWait)
        {
            // A forced wait skips the status checks entirely.
            videoStatus = VideoStatus.WAITING_FOR_VIDEO;
        }
        else
        {
            videoStatus = CurrentVideoStatus;
        }

        bool isVideoButtonActive = IsVideoButtonActive(videoStatus);

        string longDescription;
        switch (videoStatus)
        {
            case VideoStatus.READY_TO_WATCH:
                // log the ad prompt firebase event
                FirebaseAnalyticsClass.LogCustomEvent("ad_prompt", "source", "0");
                longDescription = string.Empty;
                break;
            case VideoStatus.WAITING_FOR_VIDEO:
                longDescription = lib.locale.Loc.T("Waiting for video", "IDS_WAITING_FOR_VIDEO");
                break;
            case VideoStatus.MAX_VIDEOS_WATCHED:
                longDescription = lib.locale.Loc.T("Maximum videos watched today", "IDS_MAX_REWARD_ADS_WATCHED");
                break;
            case VideoStatus.PERMISSIONS_REQUIRED:
                longDescription = lib.locale.Loc.T("Permission Required", "IDS_PERMS_REQUIRED");
                break;
            default:
                longDescription = string.Empty;
                break;
        }

        RipplingButton.interactable = isVideoButtonActive;
        IsEnabled = isVideoButtonActive;

        // The status text shows whenever the button is inactive, and also in the permission case
        // even though that button stays active. In READY_TO_WATCH it is hidden.
        _longPriceOrVideoStatusText.gameObject.SetActive(!isVideoButtonActive || (videoStatus == VideoStatus.PERMISSIONS_REQUIRED));
        _longPriceOrVideoStatusText.text = longDescription;
    }

    private void OnRewardVideoListItemTriggered()
    {
        bool shouldWaitForNextVideoLoaded = false;

        // With a video ready, the button is held in the waiting state until an ads event refreshes
        // it. Otherwise, if storage permission is missing, an explanation is shown, and its OK
        // button requests the permission.
        if (CurrentVideoStatus == VideoStatus.READY_TO_WATCH)
        {
            // video button has been clicked and state is ready, disable button till Ads have callback with success
            shouldWaitForNextVideoLoaded = true;

            AdsManager.Obj.TryShowRewardVideo();
        }
        else if (!NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            // The callback clears itself on first use. On a grant, the button is forced to wait
            // and a new video load is started; the load event later wakes the button.
            NoodlePermissionGranter.PermissionRequestCallback = delegate (bool isPermissionGranted)
            {
                NoodlePermissionGranter.PermissionRequestCallback = null;
                if (isPermissionGranted)
                {
                    RefreshRewardVideoButton(true);
                    AdsManager.Obj.ForceLoadRewardVideo();
                }
            };

            AlertManager.ShowAlertOk(
                lib.locale.Loc.T("Zen Koi 2 gives away free pearls when you watch video ads. On some devices, those ads need to be stored temporarily on the external memory card. For that to work, please allow Zen Koi permission to 'access photos, media and files'.", "IDS_PERMS_ALLOW_WRITE_EX_STORE"),
                lib.locale.Loc.T("Permission Required", "IDS_PERMS_REQUIRED"),
                AlertClass.Type.ALERT_INFO,
                () => NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE));
        }

        // Runs on every path; outside the ready case it recomputes the state from
        // CurrentVideoStatus.
        RefreshRewardVideoButton(shouldWaitForNextVideoLoaded);
    }

    private void VideoLoadedHandler(object inSender, System.EventArgs inArgs)
    {
        // wake up video button
        RefreshRewardVideoButton(false);
    }

    private void VideoOpeningHandler(object inSender, System.EventArgs inArgs)
    {
        // video is ready to roll, inform button not to wake up
        RefreshRewardVideoButton(true);
    }

    private void VideoClosedHandler(object inSender, System.EventArgs inArgs)
    {
        // video not watched properly, allow button to attempt to wake up
        RefreshRewardVideoButton(false);
    }

    private void VideoRewardedHandler(object inSender, System.EventArgs inArgs)
    {
        // video watched properly, refresh the button state

        RefreshRewardVideoButton(false);
    }

    private void RewardVideoFailedToLoadHandler(AdRequestError inError)
    {
        RefreshRewardVideoButton(false);
    }

    private void OnDestroy()
    {
        // A destroyed row no longer hears the ads manager.
        if (_isRewardVideoItem && AdsManager.Obj != null)
        {
            AdsManager.Obj.OnVideoLoaded -= VideoLoadedHandler;
            AdsManager.Obj.OnVideoOpening -= VideoOpeningHandler;
            AdsManager.Obj.OnVideoClosed -= VideoClosedHandler;
            AdsManager.Obj.OnVideoRewarded -= VideoRewardedHandler;
            AdsManager.Obj.OnVideoFailedToLoad -= RewardVideoFailedToLoadHandler;
        }
    }

    public override void FadeIn()
    {
        if (_isRewardVideoItem)
        {
            // the reward video item is always interactable to trigger an actual Ad to be displayed if needed
            GetComponent<CanvasGroup>().interactable = true;

            // Recomputes the state each time the row appears, so the button reflects current ad
            // availability and the daily cap.
            RefreshRewardVideoButton(false);

            if (_timerCoroutine != null)
            {
                StartCoroutine(_timerCoroutine = AdvanceTime());
            }
        }
        else
        {
            base.FadeIn();
        }
    }
}
