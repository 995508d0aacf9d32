using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The root object of the first scene. Awake sets up the device details and the offline texts,
/// puts up the loading screen and creates GameClass; its coroutine then loads the client asset
/// bundles and the main scene. Every frame it drives GameClass and the ads, and it tells GameClass
/// when the app is paused or quits. Screens and popups live under its screen and popup canvases,
/// alerts under its alert canvas; GetScreen and GetPopup create a screen or popup the first time
/// it is asked for.
/// </summary>
public class GameController : MonoBehaviour
{
	public static string Version = "2.0.0";

	private const string LOADING_SCREEN_SCENE_NAME = "loadingScreen";

	public static GameController Obj = null;

	/// <summary>
	/// Raised once the awake coroutine has loaded the client asset bundles and the main scene.
	/// </summary>
	public static event EventHandler OnAwakeCoroutineCompleted;

	public ScreenNavigator screenNavigator;

#pragma warning disable 0649
	[SerializeField] private Canvas _screenCanvas;
	[SerializeField] private Canvas _popupCanvas;
	[SerializeField] private Canvas _alertCanvas;
#pragma warning restore 0649

	public Canvas PopupCanvas
	{
		get { return _popupCanvas; }
	}

	public Canvas ScreenCanvas
	{
		get { return _screenCanvas; }
	}

	public Canvas AlertCanvas
	{
		get { return _alertCanvas; }
	}

	private void Awake()
	{
		Obj = this;
		DontDestroyOnLoad(gameObject);

		DeviceDetailsClass.Make((int)DeviceDetailsClass.MASTER_WIDTH, (int)DeviceDetailsClass.MASTER_HEIGHT);
		OfflineLoc.Initialise();

		// What the first scene holds beside this object: its event system's drag threshold
		// adjuster, and the scaler on each canvas.
		EventSystem.current.gameObject.AddComponent<DragThresholdAdjusterClass>();
		foreach (Canvas canvas in new Canvas[] { _screenCanvas, _popupCanvas, _alertCanvas })
		{
			canvas.gameObject.AddComponent<MaxScreenHeightCanvasScaler>();
		}

		CreateLoadingScreen();

		// GameClass moves the start-up step on from 1.
		GameClass.CurrentCStep = 1;
		new GameClass();

		StartCoroutine(AwakeCoroutine());
	}

	private IEnumerator AwakeCoroutine()
	{
		yield return ZKGameInitialiser.LoadClientAssetBundlesAndMainScene();

		if (OnAwakeCoroutineCompleted != null)
		{
			OnAwakeCoroutineCompleted(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The loadingScreen scene holds the loading screen and the in-house interstitial, which is
	/// loaded while the game loads and moves to the popup canvas when the game starts.
	/// </summary>
	private void CreateLoadingScreen()
	{
		Scene firstScene = SceneManager.GetActiveScene();
		SceneManager.LoadScene(LOADING_SCREEN_SCENE_NAME, LoadSceneMode.Additive);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(LOADING_SCREEN_SCENE_NAME));

		GameObject loadingScreen = new GameObject("LoadingScreen");
		loadingScreen.AddComponent<Canvas>();
		loadingScreen.AddComponent<ScreenLoadingClass>();

		GameObject interstitialPopup = new GameObject("InterstitialPopup");
		interstitialPopup.transform.SetParent(loadingScreen.transform, false);
		CanvasGroup canvasGroup = interstitialPopup.AddComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		GameObject interstitialObject = new GameObject("CallableInterstitial");
		interstitialObject.transform.SetParent(interstitialPopup.transform, false);
		interstitialObject.AddComponent<Image>();
		CallableInterstitial interstitial = interstitialObject.AddComponent<CallableInterstitial>();
		interstitial.transform.Find("_closeButton").gameObject.AddComponent<Image>();
		interstitial.LoadInterstitialData(PlatformInterfaceClass.Uid, DeviceDetailsClass.Obj.ContentScaleFactor);

		SceneManager.SetActiveScene(firstScene);
	}

	private void Update()
	{
		GameClass game = GameClass.Obj;
		if (game == null)
		{
			return;
		}

		if (ScreenLoadingClass.Obj != null)
		{
			game.CheckForRetryDownloadData();
		}

		// The pond that FrameUpdate drives lives in the main scene.
		if (PondClass.Obj != null)
		{
			game.FrameUpdate();
		}

		if (AdsManager.Obj != null)
		{
			AdsManager.Obj.FrameUpdate(game.InternetReachable);
		}
	}

	public void OnApplicationPause(bool inPaused)
	{
		if (GameClass.Obj != null)
		{
			// The session is sent before deactivating, which stops ticking until the game resumes.
			if (inPaused && GameClass.Obj.IsPondCreated)
			{
				GameClass.Obj.CommunicationsTickCheck();
			}
			GameClass.Obj.Deactivated = inPaused;
		}
	}

	public void OnApplicationFocus(bool inHasFocus)
	{
		if (GameClass.Obj != null)
		{
			GameClass.Obj.Deactivated = !inHasFocus;
		}
	}

	public void OnApplicationQuit()
	{
		if (GameClass.Obj != null && GameClass.Obj.IsPondCreated)
		{
			GameClass.Obj.CommunicationsTickCheck();
		}
	}

	public IEnumerator WaitAndClearLoadingScreen(int inSeconds)
	{
		yield return new WaitForSeconds(inSeconds);
		GameClass.Obj.ClearLoadingScreen();
	}

	public void GenericButtonClickHandler()
	{
		AudioClass.Play(GameClass.ButtonSounds[UnityEngine.Random.Range(0, GameClass.ButtonSounds.Length)]);
	}

	public T GetScreen<T>() where T : MonoBehaviour
	{
		return (T)FindOrCreatePanel(typeof(T));
	}

	public T GetPopup<T>() where T : MonoBehaviour
	{
		return (T)FindOrCreatePanel(typeof(T));
	}

	public ScreenPanelBaseClass GetScreen(Type inScreenType)
	{
		return (ScreenPanelBaseClass)FindOrCreatePanel(inScreenType);
	}

	/// <summary>
	/// Popups live under the popup canvas, other screens under the screen canvas. A new one starts
	/// hidden, so it wakes when it is first shown.
	/// </summary>
	private MonoBehaviour FindOrCreatePanel(Type inType)
	{
		Canvas canvas = typeof(PopupBaseClass).IsAssignableFrom(inType) ? _popupCanvas : _screenCanvas;

		MonoBehaviour[] panels = canvas.GetComponentsInChildren<MonoBehaviour>(true);
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i].GetType() == inType)
			{
				return panels[i];
			}
		}

		GameObject panelObject = new GameObject(inType.Name);
		panelObject.SetActive(false);
		panelObject.transform.SetParent(canvas.transform, false);
		return (MonoBehaviour)panelObject.AddComponent(inType);
	}
}
