/*
 * Shows a full-screen in-house promotion and manages network ads. CallableInterstitial asks the
 * game server for an image and sends the names of images it has already cached. It then uses
 * either the downloaded texture, which it also caches, or the cached file named in the reply. It
 * becomes showable only when it ends up with a texture wider than 8 pixels; otherwise it destroys
 * its parent popup. After fading in, it watches taps: the close button or the image logs an
 * analytics event and fades out, the image also hands the screen stack to StackProcessor, and the
 * finished fade-out frees the texture and the popup. GoogleMobileAdsManager stores ad SDK
 * callbacks as flags and raises them as events from FrameUpdate, which also schedules
 * rewarded-video loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;
using lib.locale;
using lib.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using EventHandler = System.EventHandler;
using EventArgs = System.EventArgs;
using Regex = System.Text.RegularExpressions.Regex;
using Object = UnityEngine.Object;

[RequireComponent (typeof(Image))]
public class CallableInterstitial : EasyMonoBehaviour
{
	public delegate void CallableInterstitialEventHandler ();
	public static event EventHandler OnShow;
	/// <summary>
	/// Set by the most recent Awake and never cleared in this class; once the popup is destroyed,
	/// Unity's overloaded == makes it compare equal to null.
	/// </summary>
	public static CallableInterstitial Obj;
	/// <summary>
	/// States advance in order: IsLoading from LoadInterstitialData, IsLoaded from the load
	/// coroutine, IsFadingIn and IsFadingOut from FadeTo, and HasFadedInFully from
	/// OnFadeInComplete.
	/// </summary>
	public enum InterstitialState
	{
		Idle,
		IsLoading,
		IsLoaded,
		IsFadingIn,
		HasFadedInFully,
		IsFadingOut
	}
	/// <summary>
	/// Every cache key written or listed by this class carries this prefix, so cached promotion
	/// images can be enumerated apart from other cache entries.
	/// </summary>
	public const string IN_HOUSE_INTERSTITIAL_PREFIX = "server_ihi_";
	private const float TWEEN_FADE_IN_DURATION = 0.8f;
	private const float TWEEN_FADE_OUT_DURATION = 0.6f;
	/// <summary>
	/// Seconds, summed from Time.deltaTime, so the timeout runs in scaled game time.
	/// </summary>
	private const float LOAD_TIMEOUT_DURATION = 3.0f;
	private const string STATUS_KEY = "status";
	/// <summary>
	/// Response header names; the filename, stack, ad type and product values are read from the
	/// image response, not from its body.
	/// </summary>
	private const string FILENAME_KEY = "zkfilename";
	private const string CONTENT_LENGTH_KEY = "content-length";
	private const string STACK_KEY = "zkstack";
	private const string AD_KEY = "zkAdType";
	private const string PRODUCT_KEY = "zkProduct";
	[SerializeField]
	protected EasyMonoBehaviour _uiRectGroup;
	[SerializeField]
	protected GameObject _closeButton;
	private Image _uiImage;
	private Tween _tween;
	private UnityWebRequest _urlData;
	private Texture2D _interstitialTexture = null;
	private InterstitialState _currentState;
	private string _url;
	private string _screenStackString;
	private string _adTypeID;
	private string _productID;
	
	/// <summary>
	/// Returns true only when a load has finished and nothing has been shown yet. Otherwise an
	/// existing popup is destroyed, e.g. a call one second into a slow load, or a second call after
	/// Show, removes the popup and returns false.
	/// </summary>
	public static bool TryShowCallableInterstitial (bool inShowInstant = false)
	{
		bool result = false;
		if (Obj != null) {
			if (Obj.IsLoaded) {
				result = true;
				Obj.Show (inShowInstant);
			} else
				Obj.DestroySelf ();
		}
		return result;
	}

	private void Awake ()
	{
		Obj = this;
		_uiImage = GetComponent<Image> ();
	}
	
	private void Start ()
	{
		if (DeviceDetailsClass.Obj != null && DeviceDetailsClass.Obj.ContentScaleFactor == 2) {
			_closeButton.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("closeButtonUp_2x");
		}
	}
	
	/// <summary>
	/// Moves the whole popup, not this object, under PopupCanvas as the first sibling, so it draws
	/// behind the canvas's later children. Position and scale are reset because SetParent keeps
	/// world placement by default.
	/// </summary>
	public void MoveInterstitialToMainScene ()
	{
		Transform popup = transform.parent;
		popup.transform.SetParent (GameController.Obj.PopupCanvas.transform);
		popup.transform.SetAsFirstSibling ();
		RectTransform rectTransform = popup.GetComponent<RectTransform> ();
		rectTransform.localPosition = Vector3.zero;
		rectTransform.localScale = Vector3.one;
	}
	
	public void LoadInterstitialData (string inUid, int inScaleFactor)
	{
		// The cached names let the server reply with just a filename and an empty body when the
		// image is already stored locally.
		string[] cachedFilenames = NORRATRACache.GetCachedFilenamesByPrefix (IN_HOUSE_INTERSTITIAL_PREFIX);
		// Names are joined with "%7C", the URL-encoded vertical bar; for cached files a and b the
		// query ends in cachedFiles=a%7Cb.
		_url = ServerInterfaceClass.RootURL + "GetInterstitial.php?v=2.1.2&csf=" + inScaleFactor + "&uid=" + inUid + "&lng=" + Loc.Language + "&cachedFiles=" + string.Join ("%7C", cachedFilenames);

		if (_url == null)
			return;

		// GetTexture attaches a DownloadHandlerTexture, which the coroutine casts to when the
		// reply carries image bytes.
		_urlData = UnityWebRequest.GetTexture (_url);
		_currentState = InterstitialState.IsLoading;
		StartCoroutine (LoadImageAndStack (_urlData, LOAD_TIMEOUT_DURATION));
	}
	
	/// <summary>
	/// Destroying the parent takes this component with it; coroutines are stopped first so no load
	/// step runs afterwards.
	/// </summary>
	private void DestroySelf ()
	{
		StopAllCoroutines ();
		Destroy (transform.parent.gameObject);
	}
	
	/// <summary>
	/// Pauses the pond and makes the popup's CanvasGroup take input before the fade starts. The
	/// pond is resumed only by the tap handling in Update.
	/// </summary>
	public void Show (bool inInstant = false)
	{
		PondClass.Paused = true;
		CanvasGroup canvasGroup = transform.parent.GetComponent<CanvasGroup> ();
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		float duration = TWEEN_FADE_IN_DURATION;
		if (inInstant)
			duration = 0;
		// FadeTo advances the state only when it is IsLoaded; from any other state this call just
		// animates the alpha.
		FadeTo (1, duration, Common.Transitions.EASE_IN);
		if (OnShow != null)
			OnShow (this, EventArgs.Empty);
	}
	
	private void StartHide ()
	{
		FadeTo (0, TWEEN_FADE_OUT_DURATION, Common.Transitions.LINEAR);
	}
	
	/// <summary>
	/// Polls the request once per frame until it finishes or the timeout passes; any path that
	/// leaves no texture destroys the popup.
	/// </summary>
	private IEnumerator LoadImageAndStack (UnityWebRequest inUrl, float inTimeout)
	{
		float secondsSinceStartedLoad = 0;
		bool failedToLoad = true;
		inUrl.Send ();
		while (true) {

			// Time is added before the done check, so a reply arriving in the frame that crosses
			// the timeout is ignored.
			secondsSinceStartedLoad += Time.deltaTime;
			if (secondsSinceStartedLoad > inTimeout)
				break;
			
			if (inUrl.isDone) {
				// A 4xx status or any error string counts as a failure and skips all header
				// handling.
				bool hasErrors = (inUrl.responseCode >= 400)
					&& (inUrl.responseCode <= 499)
					|| inUrl.error != null;
				
				if (!hasErrors) {
					int contentLength = 0;
					string contentLengthStr = inUrl.GetResponseHeader (CONTENT_LENGTH_KEY);

					// A missing or unreadable content-length both leave zero, which sends control
					// to the cached-file branch.
					if (contentLengthStr != null && !int.TryParse (contentLengthStr, out contentLength))
						contentLength = 0;

					string filename = inUrl.GetResponseHeader (FILENAME_KEY);
					
					// Without a filename header no texture is set, failedToLoad stays true and the
					// popup is destroyed.
					if (filename != null) {
						if (contentLength != 0) {
							DownloadHandlerTexture textureDownload = inUrl.downloadHandler as DownloadHandlerTexture;
							if (textureDownload != null) {
								Texture2D t = textureDownload.texture;
								// Textures 8 pixels wide or narrower are rejected in both
								// branches.
								if (t != null && t.width > 8) {
						
									if (!string.IsNullOrEmpty (filename)) {
										// Raw response bytes are stored under the prefixed name,
										// so the next request lists this file as cached.
										bool saved = NORRATRACache.WriteIntoNORRATRACache (IN_HOUSE_INTERSTITIAL_PREFIX + filename, textureDownload.data);
									}
									_interstitialTexture = t;
								}
							}
						} else if (!string.IsNullOrEmpty (filename)) {
							// An empty body with a filename means the image is taken from the
							// local cache instead.
							Texture2D t = NORRATRACache.GenerateTexture2DFromCache (IN_HOUSE_INTERSTITIAL_PREFIX + filename);
							if (t != null && t.width > 8) {
								_interstitialTexture = t;
							}
						}
				
						if (_interstitialTexture != null) {
							failedToLoad = false;
							_currentState = InterstitialState.IsLoaded;
							Rect rect = new Rect (0, 0, _interstitialTexture.width, _interstitialTexture.height);
							// The sprite covers the whole texture with a centred pivot.
							_uiImage.sprite = Sprite.Create (_interstitialTexture, rect, Vector2.one * 0.5f);

							// These headers are kept only on success and are used when the player
							// taps the image.
							_screenStackString = inUrl.GetResponseHeader (STACK_KEY);
							_adTypeID = inUrl.GetResponseHeader (AD_KEY);
							_productID = inUrl.GetResponseHeader (PRODUCT_KEY);
						}
					}
				}
				// Leaves the loop once the request is done, whether or not a texture was produced.
				break;
			}
			
			yield return null;
		}
		
		if (failedToLoad)
			DestroySelf ();
	}
	
	/// <summary>
	/// Taps are ignored until the fade-in has fully completed and again once fade-out begins. Only
	/// the first raycast hit, the front-most one in EventSystem's sort, is compared with the close
	/// button and this image.
	/// </summary>
	private void Update ()
	{
		if (_currentState == InterstitialState.HasFadedInFully) {
			if (Input.GetMouseButtonDown (0) && EventSystem.current != null) {
		
				//detect mouse cilck
				//build a pointer position
				var PointerData = new PointerEventData (EventSystem.current);
				PointerData.position = Input.mousePosition;

				//detect if we pointed to any of these objects
				var PressedObjects = new List<RaycastResult> ();
				EventSystem.current.RaycastAll (PointerData, PressedObjects);

				if (PressedObjects.Count > 0) {
					bool hideInterstitial = false;
					//check our thin close button
					if (PressedObjects [0].gameObject == _closeButton) {
						//user pressed close button - close our inter
						CloseButtonTriggeredHandler ();
						hideInterstitial = true;
					} else if (PressedObjects [0].gameObject == gameObject) {
							//user pressed our full size button - go to defined screen
						FirebaseAnalyticsClass.LogCustomEvent ("Interstitial", _adTypeID, "1");
						// The stack and product are handed to StackProcessor before it processes
						// them.
						StackProcessor.ScreenStack = _screenStackString;
						StackProcessor.ProductIdOfInterest = _productID;
						StackProcessor.TryProcessScreenStack ();
						// The pond is unpaused only if processing left the pond screen active; if
						// another screen opened, the pause stays while the popup fades out.
						if (GameController.Obj.screenNavigator.activeScreen.GetType () == typeof(ScreenPondClass)) {
							hideInterstitial = true;
						}
						StartHide ();
					}
					if (hideInterstitial) {
						PondClass.Paused = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Logs "0" for a close, against "1" for a tap on the image, under the ad type from the
	/// response header.
	/// </summary>
	public void CloseButtonTriggeredHandler ()
	{
		FirebaseAnalyticsClass.LogCustomEvent ("Interstitial", _adTypeID, "0");
		StartHide ();
	}

	/// <summary>
	/// Reuses a single tween; stopping it before the reset cuts off a fade still running. A
	/// completion handler is attached only when coming from IsLoaded or HasFadedInFully, so a fade
	/// from any other state changes no state when it ends.
	/// </summary>
	private void FadeTo(float inAlpha, float inDuration, Common.Transitions inTransition)
	{
		if (_tween != null)
		{
			_tween.Deactivate();
			_tween.RunTimeReset(_uiRectGroup, inDuration, inTransition);
		} else { 
			_tween = new Tween(_uiRectGroup, inDuration, inTransition);
		}
		_tween.fadeTo(inAlpha);

		if (_currentState == InterstitialState.HasFadedInFully) {
			_currentState = InterstitialState.IsFadingOut;
			_tween.OnComplete += HidingTweenCompleteHandler;
		} else if (_currentState == InterstitialState.IsLoaded) {
			_currentState = InterstitialState.IsFadingIn;
			_tween.OnComplete += OnFadeInComplete;
		}

		_tween.Activate();
	}

	/// <summary>
	/// The handler is removed because the same tween is reused for the fade-out; otherwise it would
	/// fire again at that fade's end.
	/// </summary>
	private void OnFadeInComplete(object sender, EventArgs e)
	{
		_tween.OnComplete -= OnFadeInComplete;
		_currentState = InterstitialState.HasFadedInFully;
	}
	
	/// <summary>
	/// The runtime-created texture is destroyed explicitly before the popup, since Destroy is how a
	/// Texture2D's memory is released.
	/// </summary>
	private void HidingTweenCompleteHandler (object sender, EventArgs e)
	{
		_tween.OnComplete -= HidingTweenCompleteHandler;
		Destroy (_interstitialTexture);
		_interstitialTexture = null;
		DestroySelf ();
	}
	
	/// <summary>
	/// True only between a successful load and the start of the fade-in.
	/// </summary>
	public bool IsLoaded {
		get {
			return _currentState == InterstitialState.IsLoaded;
		}
	}
	
	public InterstitialState State {
		get {
			return _currentState;
		}
	}
}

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
