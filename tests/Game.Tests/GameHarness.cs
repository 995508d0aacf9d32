// The shared test harness: starts the server stand-in once per test process and starts the game as
// player/ does (the first scene's root object with GameController), as a new player each time, then
// runs the engine loop until GameClass.StartGame has run.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AssetBundles;
using GameServer;
using lib.locale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class GameHarness
{
	private const BindingFlags STATIC_FIELDS = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

	public const float FRAME_SECONDS = 1f / 60f;

	/// <summary>
	/// Every bundle a start loads, with the manifest bundle; each start loads them afresh.
	/// </summary>
	private static readonly string[] ASSETBUNDLE_NAMES = new string[] {
		"Android", "zkassets", "zkpond", "zk2_prefabs",
		"zk2_server_skins", "zk2_server_decorations", "zk2_server_decoration_prefabs", "zkquest",
	};

	private static GameServerHost _server;
	private static string _dataFolder;
	private static int _startGameCount;

	/// <summary>
	/// The server stand-in, listening on a free loopback port named by GAME_SERVER_URL.
	/// </summary>
	public static GameServerHost Server
	{
		get
		{
			if (_server == null)
			{
				string url = FreeLoopbackUrl();
				// Read once by the game's statics, so it is set before anything touches them.
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				_server = GameServerHost.Start(url);
				// A first answer, so the server's start-up cost does not fall into a game timeout.
				using (HttpClient client = new HttpClient())
				{
					client.GetAsync(url + "cdn/PondData.json").Wait();
				}
			}
			return _server;
		}
	}

	/// <summary>
	/// An address on loopback where nothing listens now.
	/// </summary>
	public static string FreeLoopbackUrl()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	/// <summary>
	/// Takes the server off line: requests fail until StartServerAgain.
	/// </summary>
	public static void StopServer()
	{
		Server.Stop();
	}

	/// <summary>
	/// A new server on the same address; it knows no players until they ask for their start data.
	/// </summary>
	public static void StartServerAgain()
	{
		_server = GameServerHost.Start(_server.PrefixUrl);
	}

	/// <summary>
	/// How many times GameClass.StartGame has run since the last CreateGame (a refresh runs it again).
	/// </summary>
	public static int StartGameCount
	{
		get { return _startGameCount; }
	}

	/// <summary>
	/// Starts a new game and runs frames until GameClass.StartGame has run. A new player is first
	/// shown the in-app purchase notice, whose OK starts the game: the harness taps it.
	/// </summary>
	public static GameController StartGame(float inTimeoutSeconds = 60f)
	{
		GameController controller = CreateGame();
		Assert.True(RunUntilStarted(inTimeoutSeconds), "The game did not reach GameClass.StartGame.");
		return controller;
	}

	/// <summary>
	/// Runs frames until GameClass.StartGame has run, tapping OK on the in-app purchase notice.
	/// </summary>
	public static bool RunUntilStarted(float inTimeoutSeconds)
	{
		RunUntil(() => _startGameCount > 0 || FindAlert("In-App Purchases") != null, inTimeoutSeconds);
		if (_startGameCount == 0 && FindAlert("In-App Purchases") != null)
		{
			ClickAlertButton("OK");
		}
		return RunUntil(() => _startGameCount > 0, inTimeoutSeconds);
	}

	/// <summary>
	/// A fresh engine and player data folder, then the first scene's root object with GameController.
	/// </summary>
	public static GameController CreateGame()
	{
		ResetProcess();
		GameController controller = new GameObject("GameController").AddComponent<GameController>();
		GameClass.Obj.StartGameEvent += delegate (object inSender, EventArgs inArgs)
		{
			_startGameCount++;
		};
		return controller;
	}

	/// <summary>
	/// Runs frames, each followed by a short real-time wait so that HTTP replies can arrive, until the
	/// condition holds or inTimeoutSeconds of game time have passed.
	/// </summary>
	public static bool RunUntil(Func<bool> inCondition, float inTimeoutSeconds)
	{
		int frames = (int)(inTimeoutSeconds / FRAME_SECONDS);
		for (int i = 0; i < frames; i++)
		{
			if (inCondition())
			{
				return true;
			}
			EngineLoop.RunFrame(FRAME_SECONDS);
			Thread.Sleep(2);
		}
		return inCondition();
	}

	public static void RunFor(float inSeconds)
	{
		RunUntil(() => false, inSeconds);
	}

	/// <summary>
	/// The open alert, newest first, that has a button with this label; null if there is none.
	/// </summary>
	public static Button FindAlertButton(string inLabel)
	{
		AlertClass[] alerts = GameController.Obj.AlertCanvas.GetComponentsInChildren<AlertClass>();
		for (int i = alerts.Length - 1; i >= 0; i--)
		{
			foreach (Button button in alerts[i].GetComponentsInChildren<Button>())
			{
				if (button.GetComponentInChildren<Text>().text == inLabel)
				{
					return button;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Clicks the button with this label in the newest alert that has one, then runs a frame.
	/// </summary>
	public static void ClickAlertButton(string inLabel)
	{
		Button button = FindAlertButton(inLabel);
		Assert.True(button != null, "No open alert has a button labelled " + inLabel + ".");
		button.onClick.Invoke();
		EngineLoop.RunFrame(FRAME_SECONDS);
	}

	/// <summary>
	/// The open alert whose message or title contains inText; null if there is none.
	/// </summary>
	public static AlertClass FindAlert(string inText)
	{
		foreach (AlertClass alert in GameController.Obj.AlertCanvas.GetComponentsInChildren<AlertClass>())
		{
			foreach (Text text in alert.GetComponentsInChildren<Text>())
			{
				if (text.text != null && text.text.Contains(inText))
				{
					return alert;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// What a new process would have: an empty engine, a new player's data folder, and these game
	/// statics back at their first values. GameClass's start-up step and Loc's loaded state offer no
	/// way back, so they are set directly.
	/// </summary>
	private static void ResetProcess()
	{
		GameServerHost server = Server;

		if (_dataFolder != null)
		{
			try
			{
				Directory.Delete(_dataFolder, true);
			}
			catch (IOException)
			{
			}
		}
		_dataFolder = Path.Combine(Path.GetTempPath(), "koi-pond-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_DATA_DIR", _dataFolder);
		EngineLoop.Reset();

		GameClass.Obj = null;
		GameClass.LoadingScreenEvent = null;
		typeof(GameClass).GetField("_currentCStep", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		Loc.OnLoadSuccess = null;
		Loc.OnLoadFailure = null;
		foreach (string field in new string[] { "_loadedForGetterSetterOnly", "_language", "_languageDictionary" })
		{
			FieldInfo info = typeof(Loc).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
			info.SetValue(null, info.FieldType == typeof(bool) ? (object)false : null);
		}
		AdsManager.Obj = null;
		typeof(FacebookClass).GetField("_obj", STATIC_FIELDS).SetValue(null, null);
		typeof(IAP).GetField("_obj", STATIC_FIELDS).SetValue(null, null);
		typeof(GameServicesClass).GetProperty("Initialised").SetValue(null, false);
		ClearEvent(typeof(GameServicesClass), "ServiceConnectedEvent");
		foreach (string bundleName in ASSETBUNDLE_NAMES)
		{
			if (AssetBundleManager.IsAssetBundleLoaded(bundleName))
			{
				AssetBundleManager.UnloadAssetBundle(bundleName);
			}
		}
		PlatformInterfaceClass.Initialise();
		ResetPondStatics();
		_startGameCount = 0;
	}

	/// <summary>
	/// Static lists and event subscribers that would still hold objects of the last game.
	/// </summary>
	private static void ResetPondStatics()
	{
		((IList)typeof(ZenPondDecorationManagerClass).GetField("_placedDecorationList", STATIC_FIELDS).GetValue(null)).Clear();
		((IDictionary)typeof(ZenPondDecorationManagerClass).GetField("_specialPrefabPools", STATIC_FIELDS).GetValue(null)).Clear();
		lib.utils.Pool<ZenPondDecorationClass> pool = (lib.utils.Pool<ZenPondDecorationClass>)typeof(ZenPondDecorationManagerClass).GetField("_normalDecoPools", STATIC_FIELDS).GetValue(null);
		pool.ReleaseAll();
		while (pool.Get() != null)
		{
		}
		typeof(ZenPondDecorationClass).GetField("_rippleParticleList", STATIC_FIELDS).SetValue(null, null);
		typeof(ZenPondDecorationClass).GetField("_smokeParticleList", STATIC_FIELDS).SetValue(null, null);
		ClearEvent(typeof(ZenPondTouchHandlerClass), "OnDecorationSelectedEvent");
		ClearEvent(typeof(ZenPondTouchHandlerClass), "OnCancelEditEvent");
		ClearEvent(typeof(ZenPondClass), "DecorationPopulationCompleteHandler");
		ClearEvent(typeof(PondClass), "OnEggHatched");
		ClearEvent(typeof(PondSessionClass), "OnPreyEaten");
		ClearEvent(typeof(TreasureManagerClass), "OnTreasureClaimed");
		ClearEvent(typeof(PopupLevelUnlockClass), "OnGemCrafted");
		ClearEvent(typeof(InAppPurchaseStore), "ReceiptValidationEvent");
		ClearEvent(typeof(InAppPurchaseStore), "PurchaseSuccessEvent");
		Prime31.EtceteraAndroid.cancelAllNotifications();
	}

	private static void ClearEvent(Type inType, string inName)
	{
		inType.GetField(inName, STATIC_FIELDS).SetValue(null, null);
	}
}
