using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AssetBundles;

/// <summary>
/// Loads what the game needs besides its data: the client asset bundles from StreamingAssets, the
/// main scene, and, once the server's cache table is known, the server asset bundles. When the
/// main scene is in and every bundle has been tried, OnMainSceneLoadedWithClientAndServerABs is
/// raised once.
/// </summary>
public static class ZKGameInitialiser
{
	private const string MAIN_SCENE_NAME = "main";
	private const int SERVER_ASSETBUNDLE_MAX_ATTEMPTS = 3;

	private static readonly string[] CLIENT_ASSETBUNDLE_NAMES = new string[] {
		GameClass.ASSETS_ASSETBUNDLE_NAME,
		GameClass.POND_ASSETBUNDLE_NAME,
		GameClass.ZK2_PREFABS_ASSETBUNDLE_NAME,
	};

	private static readonly string[] SERVER_ASSETBUNDLE_NAMES = new string[] {
		GameClass.SKINS_ASSETBUNDLE_NAME,
		ZenPondDecorationManagerClass.SPRITE_ASSETBUNDLE_NAME,
		ZenPondDecorationManagerClass.PREFAB_ASSETBUNDLE_NAME,
		ChallengeDisplayPanel.QUEST_ASSETBUNDLE_NAME,
	};

	public static event EventHandler OnMainSceneLoadedWithClientAndServerABs;

	private static bool _mainSceneLoaded;
	private static bool _serverAssetBundlesRequested;
	private static int _serverAssetBundlesPending;
	private static bool _raised;

	/// <summary>
	/// Run by GameController's awake coroutine; it starts the load afresh.
	/// </summary>
	public static IEnumerator LoadClientAssetBundlesAndMainScene()
	{
		_mainSceneLoaded = false;
		_serverAssetBundlesRequested = false;
		_serverAssetBundlesPending = 0;
		_raised = false;

		yield return AssetBundleManager.Initialise(GameClass.HandleError);

		Dictionary<string, string> clientBundles = new Dictionary<string, string>();
		for (int i = 0; i < CLIENT_ASSETBUNDLE_NAMES.Length; i++)
		{
			clientBundles.Add(CLIENT_ASSETBUNDLE_NAMES[i], null);
		}
		yield return AssetBundleManager.LoadMultipleAssetBundles(clientBundles);

		AsyncOperation mainSceneLoad = SceneManager.LoadSceneAsync(MAIN_SCENE_NAME, LoadSceneMode.Additive);
		yield return mainSceneLoad;
		BuildMainScene();

		_mainSceneLoaded = true;
		TryRaiseLoaded();
	}

	/// <summary>
	/// Called by GameClass once the cache table, which holds the bundles' addresses, has arrived.
	/// </summary>
	public static void LoadServerAssetBundles()
	{
		if (_serverAssetBundlesRequested)
		{
			return;
		}

		for (int i = 0; i < SERVER_ASSETBUNDLE_NAMES.Length; i++)
		{
			_serverAssetBundlesPending++;
			AssetBundleManager.LoadServerAssetBundle(SERVER_ASSETBUNDLE_NAMES[i], SERVER_ASSETBUNDLE_MAX_ATTEMPTS, ServerAssetBundleLoadedHandler);
		}
		// Set once every bundle is asked for: a cached bundle answers at once, before the rest.
		_serverAssetBundlesRequested = true;
		TryRaiseLoaded();
	}

	/// <summary>
	/// A bundle that failed is reported by AssetBundleManager; the game goes on without it.
	/// </summary>
	private static void ServerAssetBundleLoadedHandler(string inName, AssetBundle inAssetBundle, WWWCacheLoader.FileLoadOutcome inOutcome, string inError)
	{
		_serverAssetBundlesPending--;
		TryRaiseLoaded();
	}

	private static void TryRaiseLoaded()
	{
		if (!_raised && _mainSceneLoaded && _serverAssetBundlesRequested && _serverAssetBundlesPending == 0)
		{
			_raised = true;
			if (OnMainSceneLoadedWithClientAndServerABs != null)
			{
				OnMainSceneLoadedWithClientAndServerABs(null, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Stands in for the content of the main scene: its helper hands its canvases' screens and
	/// popups to GameController's canvases, and its root objects are the pond and its managers.
	/// </summary>
	private static void BuildMainScene()
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(MAIN_SCENE_NAME));

		new GameObject("MainSceneAdditiveLoadHelper").AddComponent<MainSceneAdditiveLoadHelper>();

		RectTransform[] screens = MainSceneAdditiveLoadHelper.ScreenCanvasChildrenVariants;
		for (int i = 0; i < screens.Length; i++)
		{
			screens[i].SetParent(GameController.Obj.ScreenCanvas.transform, false);
		}

		RectTransform[] popups = MainSceneAdditiveLoadHelper.NonFishPopupCanvasChildrenVariants;
		if (popups != null)
		{
			for (int i = 0; i < popups.Length; i++)
			{
				popups[i].SetParent(GameController.Obj.PopupCanvas.transform, false);
			}
		}

		new GameObject("Pond").AddComponent<PondClass>();
		new GameObject("TreasureManager").AddComponent<TreasureManagerClass>();
		new GameObject("DecoratorManager").AddComponent<DecoratorManagerClass>();
		new GameObject("DragonPond").AddComponent<DragonPondClass>();
		new GameObject("InfoPanels").AddComponent<InfoPanelControllerClass>();

		MakeDailyQuests();
		MakeZenPondScreens();

		// The level-unlock popup's prefab holds its equation rows inactive; each Show activates the rows its level uses.
		foreach (CraftPanelClass row in GameController.Obj.GetPopup<PopupLevelUnlockClass>().GetComponentsInChildren<CraftPanelClass>(true))
		{
			row.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The daily quests sit in the level-unlock popup: a group of four quest panels.
	/// </summary>
	private static void MakeDailyQuests()
	{
		GameObject groupObject = new GameObject("DailyQuests");
		groupObject.transform.SetParent(GameController.Obj.GetPopup<PopupLevelUnlockClass>().transform, false);
		ChallengesDisplayGroup group = groupObject.AddComponent<ChallengesDisplayGroup>();

		// The scene wires four panels where a new group gets three.
		GameObject fourthPanel = new GameObject("_challengeDisplays (3)");
		fourthPanel.transform.SetParent(groupObject.transform, false);
		fourthPanel.AddComponent<ChallengeDisplayPanel>();
		ChallengeDisplayPanel[] panels = groupObject.GetComponentsInChildren<ChallengeDisplayPanel>(true);
		typeof(ChallengesDisplayGroup).GetField("_challengeDisplays", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(group, panels);

		group.Init();
	}

	/// <summary>
	/// What the prefabs of the zen pond screen and the decoration shop hold: the pond's preview label
	/// sits in its own panel, its decoration edit panel is inactive, and its decoration prefab, whose
	/// effects carry their particle systems, lies under an inactive holder before it is ever enabled;
	/// the shop has six category tabs with labels in one toggle group, and the decoration row prefab,
	/// whose owned count sits in its own panel.
	/// </summary>
	private static void MakeZenPondScreens()
	{
		ScreenZenPondClass zenPondScreen = GameController.Obj.GetScreen<ScreenZenPondClass>();
		WrapInPanel(zenPondScreen, "_previewText", "PreviewPanel");
		zenPondScreen.transform.Find("_decorationButtonPanel").gameObject.SetActive(false);
		ZenPondClass pond = zenPondScreen.GetComponentInChildren<ZenPondClass>(true);
		Transform decorationPrefab = pond.GetComponentInChildren<ZenPondDecorationManagerClass>(true).transform.Find("_decorationPrefab");
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.transform.SetParent(pond.transform, false);
		prefabs.SetActive(false);
		decorationPrefab.SetParent(prefabs.transform, false);
		decorationPrefab.Find("_rippleParticlePrefab").gameObject.AddComponent<ParticleSystem>();
		decorationPrefab.Find("_smokeParticlePrefab").gameObject.AddComponent<ParticleSystem>();

		ListItemCategoryToggleGroup group = GameController.Obj.GetScreen<ScreenShopDecorationClass>().GetComponentInChildren<ListItemCategoryToggleGroup>(true);
		FieldInfo togglesField = typeof(ListItemCategoryToggleGroup).GetField("_toggles", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (Toggle placeholder in (Toggle[])togglesField.GetValue(group))
		{
			UnityEngine.Object.Destroy(placeholder.gameObject);
		}
		ToggleGroup toggleGroup = group.gameObject.AddComponent<ToggleGroup>();
		Toggle[] toggles = new Toggle[6];
		for (int i = 0; i < toggles.Length; i++)
		{
			GameObject toggleObject = new GameObject("Toggle" + i);
			toggleObject.transform.SetParent(group.transform, false);
			toggles[i] = toggleObject.AddComponent<Toggle>();
			toggles[i].group = toggleGroup;
			toggles[i].isOn = i == 0;
			GameObject label = new GameObject("Label");
			label.transform.SetParent(toggleObject.transform, false);
			label.AddComponent<Text>();
		}
		togglesField.SetValue(group, toggles);

		GameObject rowPrefab = (GameObject)typeof(ListItemCategoryToggleGroup).GetField("_listItemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(group);
		rowPrefab.SetActive(false);
		rowPrefab.AddComponent<RipplingButtonClass>();
		WrapInPanel(rowPrefab.AddComponent<ListItemDecorationClass>(), "_ownedCountText", "OwnedCountPanel");
	}

	private static void WrapInPanel(Component inOwner, string inFieldName, string inPanelName)
	{
		Component wrapped = (Component)inOwner.GetType().GetField(inFieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inOwner);
		GameObject panel = new GameObject(inPanelName);
		panel.transform.SetParent(wrapped.transform.parent, false);
		wrapped.transform.SetParent(panel.transform, false);
	}
}
