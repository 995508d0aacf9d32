/*
 * Shows a full-screen in-house promotion. CallableInterstitial asks the
 * game server for an image and sends the names of images it has already cached. It then uses
 * either the downloaded texture, which it also caches, or the cached file named in the reply. It
 * becomes showable only when it ends up with a texture wider than 8 pixels; otherwise it destroys
 * its parent popup. After fading in, it watches taps: the close button or the image logs an
 * analytics event and fades out, the image also hands the screen stack to StackProcessor, and the
 * finished fade-out frees the texture and the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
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
