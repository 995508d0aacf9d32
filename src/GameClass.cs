/*
 * Drives the game from the first server contact to live play, and then keeps the client and server
 * in step. The constructor creates the game data and the server interface and starts the
 * connection. ServerConnectResponseHandler checks the minimum client version and the cache table,
 * and a successful localisation load then triggers TryGetAllGameData. Every download handler and
 * two scene events report to CheckForDataAndAssetsLoadComplete, which starts the game only once
 * all of them have arrived and the cSTEP counter stands at 5. During play, FrameUpdate fires
 * periodic communication ticks that send queued pond sessions, and
 * CommunicationsTick_CompleteHandler applies the server's answers about sessions, partners, eggs,
 * gifts, treasure and clock drift.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using System.Collections.Generic;
using Prime31;
using SimpleJSON;
using lib.locale;
using lib.utils;
using FlagsClass = lib.utils.FlagsClass;

/// <summary>
/// Keeps its one live instance in Obj, which the constructor sets. Most static helpers, such as
/// PrepareForGameReset and ServerResettingClient, reach the game through Obj. They therefore depend
/// on the constructor having run first.
/// </summary>
public class GameClass
{
    public static GameClass Obj = null;
    /// <summary>
    /// These values are compared with ServerPhp.ServerVersion. The live value suppresses verbose
    /// server-comms logging. InitAdsManager also picks its ad ids by version, and every value other
    /// than live and test falls through to the third set of ids.
    /// </summary>
    public const int eVersionLive = 1;  // LIVE - when we're live this will be the only version number used
    public const int eVersionTest = 2;  // TESTING - you'll need to enter the email address of any test players on the server for each game 
    public const int eVersionCode = 3;  // CODE - the development server 
    public const int eVersionDev = 4;  // XML - the one for documents team. 
    public const string SKINS_ASSETBUNDLE_NAME = "zk2_server_skins";
    public const string ZK2_PREFABS_ASSETBUNDLE_NAME = "zk2_prefabs";
    public const string POND_ASSETBUNDLE_NAME = "zkpond";
    public const string ASSETS_ASSETBUNDLE_NAME = "zkassets";
    public const int ETYPE_PARTNER = 1;
    public const int ETYPE_TREASURE = 2;
    /// <summary>
    /// Window in seconds during which GetServerFriendsData reuses the cached friends list instead
    /// of asking the server again. It applies only while that list is not empty.
    /// </summary>
    private const uint MINIMUM_GET_SERVER_FRIENDS_DATA_SECONDS = 3;
    public const string ITUNES_CONNECT_APP_ID = "YOUR_ITUNES_APP_ID";
    public const string ITUNES_STORE_APP_URL = "https://itunes.apple.com/app/zen-koi-2/id" + ITUNES_CONNECT_APP_ID + "?ls=1&mt=8";
    public const string IOS_APP_STORE_URL = "itms-apps://itunes.apple.com/app/id" + ITUNES_CONNECT_APP_ID;
    public const string IOS_APP_STORE_RATING_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=" + ITUNES_CONNECT_APP_ID;
    public const string GOOGLE_PLAY_STORE_APP_ID = "YOUR_GOOGLE_PLAY_APP_ID";
    public const string GOOGLE_PLAY_WEB_APP_URL = "https://play.google.com/store/apps/details?id=" + GOOGLE_PLAY_STORE_APP_ID;
    public const string GOOGLE_PLAY_STORE_APP_URL = "market://details?id=" + GOOGLE_PLAY_STORE_APP_ID;
    public const string AMAZON_STORE_APP_URL = "amzn://apps/android?p=YOUR_AMAZON_APP_ID";
    public const string ZEN_KOI_TWO_PAGE_URL = "https://www.game-two.example";
    public const string ZEN_KOI_ONE_PAGE_URL = "http://www.game-one.example/";
    /// <summary>
    /// Event names for currency analytics. CommunicationsTick_CompleteHandler logs the pearl and
    /// essence earn events when an inbox claim adds currency.
    /// </summary>
    public const string EVENT_EARN_PEARLS = "PearlEarn";
    public const string EVENT_EARN_AWAKENS = "AwakenEarn";
    public const string EVENT_EARN_ESSENCES = "EssenceEarn";
    public const string EVENT_SPEND_PEARLS = "PearlSpend";
    public const string EVENT_SPEND_AWAKENS = "AwakenSpend";
    public const string EVENT_SPEND_ESSENCES = "EssenceSpend";
    public static bool allowTrace = true;
    /// <summary>
    /// Progress counter for start-up. CheckForDataAndAssetsLoadComplete starts the game only when
    /// it is exactly 5. Only the CurrentCStep setter's one-step rule or a direct write to this
    /// field can change it.
    /// </summary>
    private static int _currentCStep = 0;
    /// <summary>
    /// Counts the error reports sent to the server since the last PrepareToStartGame. HandleError
    /// stops reporting once this reaches LIVE_MAX_ERROR_COUNT.
    /// </summary>
    private static int _liveReportErrorCount = 0;

    public static string[] ButtonSounds = new string[] {
        "Zen_UI_Button_1",
        "Zen_UI_Button_2",
        "Zen_UI_Button_3",
        "Zen_UI_Button_4",
        "Zen_UI_Button_5",
        "Zen_UI_Button_6",
    };

    public static string[] CraftingSounds = new string[] {
        "Zen_SFX_Craft_1",
        "Zen_SFX_Craft_2",
        "Zen_SFX_Craft_3",
        "Zen_SFX_Craft_4",
        "Zen_SFX_Craft_5",
        "Zen_SFX_Craft_6",
    };

    public static string[] BoundarySounds = new string[] {
        "Zen_SFX_Boundary_1",
        "Zen_SFX_Boundary_2",
        "Zen_SFX_Boundary_3",
        "Zen_SFX_Boundary_4",
        "Zen_SFX_Boundary_5",
    };

    public static string[] SpaceBoundarySounds = new string[] {
        "Zen_SFX_Space_Boundary_1",
        "Zen_SFX_Space_Boundary_2",
        "Zen_SFX_Space_Boundary_3",
        "Zen_SFX_Space_Boundary_4",
        "Zen_SFX_Space_Boundary_5",
    };

    /// <summary>
    /// Set by RequestGameRefresh and never cleared in this class. Every later HandleError message
    /// therefore records whether a refresh has happened in this run.
    /// </summary>
    private static bool _gameRefreshed = false;

    /// <summary>
    /// The retry or unauthorised alert currently shown during loading. While it is non-null,
    /// CheckForRetryDownloadData will not stack another alert. It is destroyed once all data has
    /// loaded.
    /// </summary>
    private AlertClass _loadingScreenDataLoadAlert;
    /// <summary>
    /// When true, an offline server result moves straight on to step 4 instead of scheduling the
    /// retry alert. RetryServerConnectYesButtonClickHandler sets it back to false.
    /// </summary>
    private bool _allowServerOffline = false;
    /// <summary>
    /// Server unix time taken from the start data's 't' value. Together with
    /// _unityRealTimeAtStartup it anchors ServerTimeNow.
    /// </summary>
    private int _serverTimeAtGameStart; // unix timestamp
    /// <summary>
    /// Time.realtimeSinceStartup at the moment the start data was processed. The tick reply handler
    /// rewrites it when the server clock drifts, so it can end up far from a real startup time, or
    /// even negative.
    /// </summary>
    private float _unityRealTimeAtStartup; // Unity realtime when the game start data arrived
    private int _serverRetryConnect;
    /// <summary>
    /// The last reachability state pushed to ServerPhp. It starts false, so the first online check
    /// in FrameUpdate pushes true.
    /// </summary>
    private bool _internetReachable;
    private float _lastInternetReachabilityCheck = 0;
    /// <summary>
    /// The restore request whose reply is routed to GetGameStartData_CompleteHandler. It is kept so
    /// that the timeout can unsubscribe from it.
    /// </summary>
    private QueuedServerMessageClass _pendingRestoreGameMessage;
    private bool _deactivated = false;
    private ServerInterfaceClass _serverPhp;
    /// <summary>
    /// Time.time of the last TryGetAllGameData call. It is -1 until that first call, which keeps
    /// CheckForRetryDownloadData quiet before any download has been requested.
    /// </summary>
    private float _lastDataDownloadRequestTime = -1;
    /// <summary>
    /// Stays -1 unless the server sends cacheExpiryInDays. PrepareToStartGame clears the cache only
    /// when this value is 0 or more.
    /// </summary>
    private int _cacheExpiryInDays = -1;
    private GameDataClass _gameData;
    /// <summary>
    /// One completion flag per start-up download. Each handler sets its own flag once and ignores
    /// later callbacks, and AllNonLocServerDataLoaded combines all of them. Only the start-data
    /// flag is ever cleared again, by RequestGameRefresh and RestoreAccount, so a refresh
    /// re-fetches just that piece.
    /// </summary>
    private bool _completedLoadGameStartData;
    private bool _completedPondData;
    private bool _completedGemsData;
    private bool _completedItemData;
    private bool _completedGameServicesData;
    /// <summary>
    /// Set by one-shot handlers for the GameController awake coroutine and for the main scene's
    /// asset bundle load. Both must be true before the game can start.
    /// </summary>
    private bool _gameControllerAwakeCoroutineCompleted = false;
    private bool _mainSceneLoadedWithClientAndServerABs = false;
    /// <summary>
    /// The Common.getTimer value at construction. FrameUpdate and the interstitial timers measure
    /// elapsed milliseconds from it.
    /// </summary>
    private int _gameStartTime = -1;

    // --------------------------------------------------
    // 
    // COMMUNICATIONS VARIABLES
    // 
    // -------------------------------------------------- 
    private float _communicationsTickInterval = 90000;
    /// <summary>
    /// Marks the last communication tick; FrameUpdate ticks when Time.time reaches this value plus
    /// _communicationsTickInterval. That interval is in seconds once CommunicationsStartTicking
    /// converts the millisecond setting. Its initial 90000 keeps FrameUpdate from ticking before
    /// CommunicationsStartTicking has been called.
    /// </summary>
    private float _communicationsTickLast = Time.time;

    /// <summary>
    /// Cap on the number of server error reports per game start, checked in HandleError.
    /// </summary>
    private const int LIVE_MAX_ERROR_COUNT = 10;
    /// <summary>
    /// Download handlers raise this with a phase and progress 1 when a file finishes.
    /// ClearLoadingScreen drops all subscribers when the loading screen goes away.
    /// </summary>
    public static LoadingScreenEventHandler LoadingScreenEvent;
    /// <summary>
    /// Raised each time the initial server connection fails, just before the retry alert is shown.
    /// </summary>
    public static EventHandler ServerInitialiseFailedEvent;
    /// <summary>
    /// Raised when friends data is ready, whether it came from the cache, a fresh ok reply or a
    /// timeout. Listeners then read ServerFriendsData.
    /// </summary>
    public event EventHandler ServerFriendsDataReadyEvent;
    /// <summary>
    /// Raised in StartGame just before the pond starts.
    /// </summary>
    public event EventHandler StartGameEvent;

    // --------------------------------------------------
    // 
    // DATA (DOWNLOADED AT START)
    // -------------------------------------------------- 
    private JSONNode _pondData;
    /// <summary>
    /// Parsed server files. TryGetAllGameData nulls each one before a new request and its load
    /// handler fills it, so readers must wait for the matching completion flag.
    /// </summary>
    private JSONNode _gemsData;
    private JSONNode _itemData;
    /// <summary>
    /// Decoration entries keyed by their index, built in ItemDataLoadCompleteHandler. When an index
    /// repeats, the first entry seen wins.
    /// </summary>
    private Dictionary<int, JSONNode> _itemDataDecorations;
    private JSONNode _gameServicesData;
    /// <summary>
    /// Prices from the item whose id is SLT, split on commas, so each element is one price string.
    /// </summary>
    private string[] _slotPriceList;
    /// <summary>
    /// Friends returned by the server as JSON objects. The whole list is replaced on each ok reply,
    /// and RemoveServerFriend trims it.
    /// </summary>
    private List<JSONClass> _serverFriendsData;
    /// <summary>
    /// (int)Time.unscaledTime of the last server request for friends data.
    /// </summary>
    private int _timeOfLastGetServerFriendsData = 0;
    /// <summary>
    /// True between a resume and a pause. It guards CommunicationsPauseTicking and
    /// CommunicationsResumeTicking, so sessions are stopped and started only once per change.
    /// </summary>
    private bool _communicationsTickEnabled = false;
    private bool _permissions;
    private bool _isNewUser = false;
    private PondClass _screenPond;
    /// <summary>
    /// Time.time of the last tick that CommunicationsTickCheck let through. It starts at 0.
    /// </summary>
    private float _lastExitOrPauseTriggered;
    /// <summary>
    /// The game-logic clock, in milliseconds since construction, at the previous FrameUpdate. A
    /// value of 0 means no frame has run yet.
    /// </summary>
    private int _lastUpdateTick = 0;

    // --------------------------------------------------
    // AD VARIABLES
    // -------------------------------------------------- 
    private int _lastClientStart;
    /// <summary>
    /// int.MaxValue marks that StartGame has not yet set up ads, and until then
    /// HaveMaximumDailyRewardedAdsBeenShown reports true. StartGame replaces it with today's count
    /// from GameData, which also stops StartGame from attaching the reward handler a second time.
    /// </summary>
    public int NumberOfRewardedAdsShownToday = int.MaxValue;
    /// <summary>
    /// Login-day thresholds read from PondData. The HaveEnoughLoginDaysPassed properties compare
    /// them with GameData.NumberOfDaysWithAtLeastOneLogin using &gt;=. For example, a threshold of
    /// 3 passes from the third login day onward, and a threshold of 0 passes at once.
    /// </summary>
    private int DaysBeforeBannerAds;
    private int DaysBeforeInterstitialAds;
    private int DaysBeforeRewardedAds;
    public bool HaveEnoughLoginDaysPassedForBannerAds
    {
        get { return GameData.NumberOfDaysWithAtLeastOneLogin >= DaysBeforeBannerAds; }
    }
    public bool HaveEnoughLoginDaysPassedForInterstitialAds
    {
        get { return GameData.NumberOfDaysWithAtLeastOneLogin >= DaysBeforeInterstitialAds; }
    }
    public bool HaveEnoughLoginDaysPassedForRewardedAds
    {
        get { return GameData.NumberOfDaysWithAtLeastOneLogin >= DaysBeforeRewardedAds; }
    }
    /// <summary>
    /// Read from PondData's maxRewardedAdsPerDay when the pond file loads.
    /// </summary>
    public int MaxRewardedAdsPerDay { get; private set; }
    public bool HaveMaximumDailyRewardedAdsBeenShown
    {
        get { return NumberOfRewardedAdsShownToday >= MaxRewardedAdsPerDay; }
    }
    /// <summary>
    /// Callback for the single CheckZenKoiOneData request in flight. Null means no request is
    /// pending.
    /// </summary>
    private CheckZenKoiOneDataCompleteCallback _checkZenKoiOneCompleteCallback;
    private QueuedServerMessageClass _checkZenKoiOneDataQueuedMessage;
    /// <summary>
    /// The request made by GetGamesFromLoggedInSocialIDs, kept so that its timeout can unsubscribe.
    /// </summary>
    private QueuedServerMessageClass GetGamesMatchingSocialIDsQueuedMessage;

    // intervals between ithitstitial ads
    private SimpleJSON.JSONArray _interstitialTimeIntervals = null;
    
    // index of the interval we're currently using
    private int _currentInterstitialIntervalIndex = 0;

    // what real time was the last ad seen
    private int _timeInSecondsLastInterstitialShown = 0;

    /// <summary>
    /// Obj and the game data are set before the server interface is created and initialised,
    /// because the reply handler and HandleError both read them. The reply to Initialise then
    /// drives the rest of start-up through ServerConnectResponseHandler.
    /// </summary>
    public GameClass()
    {

        Obj = this;  // singleton main instance

        // timer
        _gameStartTime = Common.getTimer();
        _deactivated = false;
        _serverFriendsData = new List<JSONClass>();

        // multitouch off
        Input.multiTouchEnabled = false;
        Common.allowDebug = false;
        Common.allowTrace = false;

        CurrentCStep = 2;
        Common.OutputAppendText("cSTEP 2", (uint)Common.DebugCategories.CPROGRESS);

        _gameData = new GameDataClass();

        Common.OutputAppendText("cSTEP 3", (uint)Common.DebugCategories.CPROGRESS);
        CurrentCStep = 3;
        _serverPhp = new ServerInterfaceClass(HandleError, Common.OutputAppendText);

        SetupServerEventListeners();
        _serverPhp.Initialise(ServerConnectResponseHandler);

        // Both of these handlers unsubscribe themselves after firing, so each start-up condition
        // is recorded only once per process.
        ZKGameInitialiser.OnMainSceneLoadedWithClientAndServerABs += OnMainSceneLoadedWithClientAndServerABsHandler;
        GameController.OnAwakeCoroutineCompleted += OnGameControllerAwakeCoroutineCompletedHandler;
    }

    //Event listeners
    private void SetupServerEventListeners()
    {
        // Friends-data updates arrive through this permanent subscription. By contrast,
        // GetServerFriendsData subscribes separately for each request.
        _serverPhp.ServerResponseUpdateServerFriendsData += UpdateServerFriendsData_CompleteHandler;
    }

    /// <summary>
    /// Runs when Deactivated turns false. It restores audio from the saved sound and music flags.
    /// It resumes ticking only once the game data has loaded, so an activation during start-up does
    /// not open a session.
    /// </summary>
    private void OnStageActivated()
    {
        if (_gameData != null)
        {
            AudioClass.MusicOn = FlagMusic;
            AudioClass.SoundOn = FlagSound;

            if (_gameData.DataLoaded)
            {
                CommunicationsResumeTicking();
            }
        }
    }

    /// <summary>
    /// Runs when Deactivated turns true. It mutes all audio and pauses ticking, which stops the
    /// running session.
    /// </summary>
    private void OnStageDeactivated()
    {
        AudioClass.MusicOn = false;
        AudioClass.SoundOn = false;

        CommunicationsPauseTicking();
    }

    /// <summary>
    /// A write is accepted only when it is exactly one above the current step; any other value is
    /// logged as a silent error and the step stays unchanged. For example, with the step at 4,
    /// assigning 5 works but assigning 6 does not. This is why RequestGameRefresh and
    /// RestoreAccount write _currentCStep directly when they rewind it.
    /// </summary>
    public static int CurrentCStep
    {
        set
        {
            if (value != (_currentCStep + 1))
            {
                HandleError("Trying to assign value: " + value + " when _currentCStep is: " + _currentCStep, true);
            }
            else
            {
                _currentCStep = value;
            }
        }
    }

    /// <summary>
    /// Called once CheckForDataAndAssetsLoadComplete has applied the pending data. It resets the
    /// error-report budget, prunes the cache, builds the prey and decoration pools and the ads
    /// manager, and makes the main menu the only screen. It then either shows the in-app-purchase
    /// notice, whose OK button starts the game, or starts the game at once.
    /// </summary>
    public void PrepareToStartGame()
    {
        _liveReportErrorCount = 0;

        // clear expired files from the cache
        if (_cacheExpiryInDays >= 0)
        {
            NORRATRACache.ClearExpiredFilesInNORRATRACache(_cacheExpiryInDays);
        }

        PreyManagerClass.InitialisePreyPools(PondClass.Obj);
        DecoratorManagerClass.Obj.InitialisePools();

        // Reads _itemData, which is present by now because the load gate waits for every file.
        InitAdsManager();





        GameController.Obj.screenNavigator.RewriteStack(new Type[] { typeof(ScreenMainMenuClass) });

        /* START IAP WARNING LOGIC */
        // Part of Japanese IAP warning compliance
        if (_gameData.FishList.Count == 1 && _gameData.FishList[0].Fid == 1 && _gameData.FishList[0].Xp == 0 &&
            !AlertManager.IsWaitingForServer)
        {
            // Reached only for a brand-new account (one fish with Fid 1 and zero XP) and only when
            // no waiting alert is showing. In this case StartGame runs from the notice's OK button
            // rather than directly.
            Obj.AnalyticsTrackFTUE("iap_alert", 0f);

            FirebaseAnalyticsClass.LogTutorial();

            AlertManager.ShowAlertOk(Loc.T("This mobile app contains in-app purchases. In-app purchases cost real money and are charged to your account. To disable or adjust the ability to make in-app purchases, adjust your device settings.", "IDS_IAP_WARNING_BODY"), Loc.T("In-App Purchases", "IDS_IAP_WARNING_TITLE"), AlertClass.Type.ALERT_INFO, StartGame);
        }
        else
        {
            /* END IAP WARNING LOGIC */
            GameData.PrepareOnStartGame();
            StartGame();
        }
    }

    /// <summary>
    /// Tears down the loading scene if it is still loaded. LoadingScreenEvent subscribers are
    /// dropped first, so no download callback reaches the dying screen. Then the scene and unused
    /// assets are unloaded.
    /// </summary>
    public void ClearLoadingScreen()
    {
        if (ScreenLoadingClass.Obj != null)
        {
            LoadingScreenEvent = null;

            ScreenLoadingClass.Obj.YouAreAboutToDie();

            SceneManager.UnloadScene("loadingScreen");
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Creates the ads manager only on the first call and returns true then; it returns false when
    /// a manager already exists. The rewarded video interval defaults to 180 unless ItemData
    /// contains rewardedVideoInterval. The ad unit and placement ids are chosen by server version.
    /// </summary>
    private bool InitAdsManager()
    {
        Boolean returnValue = false;

        if (AdsManager.Obj == null)
        {
            returnValue = true;
            const string rewardedVideoInterval = "rewardedVideoInterval";
            Dictionary<string, object> additionalParams = new Dictionary<string, object>();

            additionalParams[rewardedVideoInterval] = 180f; // Default value
            if (_itemData.ContainsKey(rewardedVideoInterval)) {
                // If theres specified in server file then set value from there
                additionalParams[rewardedVideoInterval] = _itemData[rewardedVideoInterval].AsFloat;
            }

            if (ServerPhp.ServerVersion == eVersionLive)
            {
                additionalParams["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARDED_UNIT_ID_ANDROID_LIVE";
                additionalParams["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARDED_UNIT_ID_IOS_LIVE";
                additionalParams["VunglePlacementIdAndroid"] = "YOUR_VUNGLE_PLACEMENT_ID_ANDROID_LIVE";
                additionalParams["VunglePlacementIdIos"] = "YOUR_VUNGLE_PLACEMENT_ID_IOS_LIVE";
            }
            else if (ServerPhp.ServerVersion == eVersionTest)
            {
                additionalParams["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARDED_UNIT_ID_ANDROID_TEST";
                additionalParams["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARDED_UNIT_ID_IOS_TEST";
                additionalParams["VunglePlacementIdAndroid"] = "YOUR_VUNGLE_PLACEMENT_ID_ANDROID_TEST";
                additionalParams["VunglePlacementIdIos"] = "YOUR_VUNGLE_PLACEMENT_ID_IOS_TEST";
            }
            else
            {  // eVersionCode
                // Any version other than live or test, including eVersionDev, uses this set of
                // ids.
                additionalParams["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARDED_UNIT_ID_ANDROID_CODE";
                additionalParams["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARDED_UNIT_ID_IOS_CODE";
                additionalParams["VunglePlacementIdAndroid"] = "YOUR_VUNGLE_PLACEMENT_ID_ANDROID_CODE";
                additionalParams["VunglePlacementIdIos"] = "YOUR_VUNGLE_PLACEMENT_ID_IOS_CODE";
            }

            // The id passed to the ads manager is the player's Uid followed by "|freePearls".
            new AdsManager(Obj.GameData.PlayerProfile.Uid + "|freePearls", additionalParams);
        }
        return returnValue;
    }

    //--------------------------------------------------
    /// <summary>
    /// When the logintask has finished, the player is returned here. If the loading screen is still present,
    /// it will be faded out and the game will start.
    /// </summary>
    private void StartGame()
    {
        // Runs after the start-up data is applied, and again after every refresh. It first moves
        // any interstitial into the main scene and then makes that scene active.
        if (CallableInterstitial.Obj != null)
        {
            CallableInterstitial.Obj.MoveInterstitialToMainScene();
        }

        // A delayed coroutine clears the loading screen when one is present. Without a loading
        // screen, as after a refresh, the pond is unpaused straight away.
        bool loadingScreenPresent = ScreenLoadingClass.Obj != null;
        if (loadingScreenPresent)
        {
            GameController.Obj.StartCoroutine(GameController.Obj.WaitAndClearLoadingScreen(3));
        }
        else
        {
            PondClass.Paused = false;
        }

        AlertManager.HideWaitingForServerAlert();

        SceneManager.SetActiveScene(SceneManager.GetSceneByName("main"));

        // New users always start with sound and music on. Everyone else gets bits 1 and 2 of
        // PreferenceFlags, the same bits FlagSound and FlagMusic read.
        if (_isNewUser)
        {
            AudioClass.SoundOn = true;
            AudioClass.MusicOn = true;
        }
        else
        {
            AudioClass.SoundOn = ((GameData.PreferenceFlags & 1) != 0);
            AudioClass.MusicOn = ((GameData.PreferenceFlags & 2) != 0);
        }

        if (StartGameEvent != null)
        {
            StartGameEvent(this, EventArgs.Empty);
        }
        // _screenPond is set only here. Until the first StartGame, IsPondCreated stays false, and
        // the partner, mate and egg replies skip the pond.
        PondClass.Obj.StartGame();
        Obj._screenPond = PondClass.Obj;

        /// ADMOB ADS
        if (AdsManager.Obj != null && NumberOfRewardedAdsShownToday == int.MaxValue)
        {
            // This block runs only once per process because it overwrites the int.MaxValue marker,
            // so the reward handler is attached once even when StartGame runs again after a
            // refresh. Banner and interstitial ads load only for players without the paying flag.
            if (!FlagPayingPlayer)
            {
                AdsManager.Obj.LoadBannerAndInterstitial();
            }
            PopupVideoAdWatchedClass popup = GameController.Obj.GetPopup<PopupVideoAdWatchedClass>();
            AdsManager.Obj.OnVideoRewarded += popup.HandleRewardVideoRewarded;
            NumberOfRewardedAdsShownToday = GameData.TodaysRewardedAdViewCount;
        }

        // ONLY showing daily rewards and interstitial if we are actually leaving the
        // loading screen - as they'll stack on top if its still transitioning
        if (loadingScreenPresent)
        {
            // New daily rewards take priority. When there are some, no interstitial is tried on
            // this start.
            if (_gameData.HasNewDailyRewards)
            {
                PopupDailyRewardsClass popupDailyRewards = GameController.Obj.GetPopup<PopupDailyRewardsClass>();
                popupDailyRewards.ShowImmediate();
            }
            else
            {
                CallableInterstitial.TryShowCallableInterstitial(true);
            }
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// We call the server using the schema from a build-time config file. If for any reason this connection fails,
    /// a flag is set in ServerInterface which basically prevents the game from progressing until
    /// a connection has been restored.
    /// </summary>
    /// <param name="result"></param>
    private void ServerConnectResponseHandler(URLLoader result)
    {

        // A null result counts as offline. With no transport error, the server counts as online
        // only if the body is non-empty. Reading the text sits inside a try block, so a failed
        // read is treated as an empty body.
        if (result == null)
        {
            ServerPhp.ServerIsOffline = true;
        }
        else if (result.www != null && result.www.error == null)
        {
            string serverResult = string.Empty;
            try
            {
                serverResult = result.www.downloadHandler.text;
            }
            catch (Exception) { }
            ServerPhp.ServerIsOffline = string.IsNullOrEmpty(serverResult);
        }
        else
        {
            if (result.www != null)
            {
                Debug.Log(result.www.error);
            }
            ServerPhp.ServerIsOffline = true;
        }

        // There are three outcomes. An empty body with no error retries the connection silently
        // after 2 seconds. An offline server shows the retry alert after 2 seconds, unless offline
        // play is allowed or ClientLocation is 5. Anything else moves to step 4 and parses the
        // reply.
        if (result != null && result.www != null && result.www.error == null && string.IsNullOrEmpty(result.www.downloadHandler.text))
        {
            CoroutineUtility.DelayCall(2, RetryServerConnectYesButtonClickHandler);
        }
        else if (ServerPhp.ServerIsOffline && !_allowServerOffline && DeviceDetailsClass.Obj.ClientLocation != 5)
        {  // 5 is applestore which ignores the offline message    
            CoroutineUtility.DelayCall(2, RetryInitialServerConnect);
        }
        else
        {
            Common.OutputAppendText("cSTEP 4", (uint)Common.DebugCategories.CPROGRESS);
            CurrentCStep = 4;
            // With no body, for example when offline play is tolerated, parsing is skipped. The
            // step then goes straight to 5, with no cache table or localisation loaded.
            if (result != null && result.www != null && !String.IsNullOrEmpty(result.www.downloadHandler.text))
            {
                JSONClass rootJsonObject = JSON.Parse(result.www.downloadHandler.text).AsObject;

                // May not have value for every platform
                string minVersion = string.Empty;
                // Only the Android minimum is read. If the running version is older, the update
                // alert is shown and start-up stops here. If the value is missing or empty, the
                // server is marked offline, which also stops start-up.
                if (rootJsonObject.ContainsKey("minClientVersion"))
                {
                    if (rootJsonObject["minClientVersion"].ContainsKey("Android"))
                    {
                        minVersion = rootJsonObject["minClientVersion"]["Android"];
                        if (!string.IsNullOrEmpty(minVersion) && CheckMinimumClientVersion(minVersion))
                        {
                            ShowClientNeedsToBeUpdated();
                            return;
                        }
                    }
                }
                // We didnt have a value -> no good
                if (string.IsNullOrEmpty(minVersion))
                {
                    ServerPhp.ServerIsOffline = true;
                    return;
                }

                // The clientVersions table must be present. It updates the player uid and the
                // download cache table and then starts localisation, whose success handler starts
                // all game-data downloads.
                if (rootJsonObject.ContainsKey("clientVersions"))
                {
                    UpdatePlayerUid();
                    WWWCacheLoader.ProcessCacheTableData(rootJsonObject["clientVersions"].AsObject);

                    // only need to make this connection once, as soon as it works
                    Loc.OnLoadSuccess += LocLoadSuccessHandler;
                    Loc.OnLoadFailure += LocLoadFailureHandler;

                    LoadLoc();
                }
                else
                {
                    // default to offline if corrupt server file
                    ServerPhp.ServerIsOffline = true;
                    return;
                }

                // get expiry time from server response in the first transaction; failing that it stays at -1 (never expire)
                // a value of 0 means that ALL files will be deleted every time the game loads
                if (rootJsonObject.ContainsKey("cacheExpiryInDays"))
                {
                    // Convert.ToInt32 throws on a non-numeric value, which would end this handler
                    // before step 5.
                    _cacheExpiryInDays = Convert.ToInt32((string)rootJsonObject["cacheExpiryInDays"]);
                }
            }
            CurrentCStep = 5;
        }
    }

    /// <summary>
    /// Used for both the first load and every retry. Loc reports back through its OnLoadSuccess and
    /// OnLoadFailure events, and ProcessServerFileLoadResult decides whether each fetched file
    /// counts as usable.
    /// </summary>
    private void LoadLoc()
    {
        Loc.Load(ProcessServerFileLoadResult);
    }

    /// <summary>
    /// Unsubscribes first, so a later Loc load does not restart the download chain. It then
    /// requests all game data, loads the server asset bundles, initialises the social platform and,
    /// if not yet done, game services.
    /// </summary>
    private void LocLoadSuccessHandler()
    {
        // unsubscribe from events
        Loc.OnLoadSuccess -= LocLoadSuccessHandler;
        Loc.OnLoadFailure -= LocLoadFailureHandler;
        TryGetAllGameData();
        ZKGameInitialiser.LoadServerAssetBundles();
        InitialiseSocialPlatform();

        if(!GameServicesClass.Initialised)
        {
            GameServicesClass.Initialise(HandleError);
        }
    }

    /// <summary>
    /// The subscriptions stay in place, so the retry's result comes back to these same handlers.
    /// </summary>
    private void LocLoadFailureHandler()
    {
        AskForRetry(LoadLoc);
    }

    //--------------------------------------------------
    /// <summary>
    /// Initiates a load for all the main game data that is contained in the
    /// server map similar to client.xml but cannot be pushed from the client.
    /// </summary>
    public void TryGetAllGameData()
    {
        // Requests only what is still missing, so it can be called again from the retry alert.
        // Each node is nulled before its request so that stale data is not read while the new copy
        // loads.
        if (!_completedPondData)
        {
            Common.OutputAppendText("cSTEP 5a", (uint)Common.DebugCategories.CPROGRESS);
            _pondData = null;
            WWWCacheLoader.LoadFromCacheOrDownload("PondData.json",
                PondDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
        }

        if (!_completedGemsData)
        {
            Common.OutputAppendText("cSTEP 5b", (uint)Common.DebugCategories.CPROGRESS);
            _gemsData = null;
            WWWCacheLoader.LoadFromCacheOrDownload("GemsData.json",
                GemsDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
        }

        if (!_completedItemData)
        {
            Common.OutputAppendText("cSTEP 5d", (uint)Common.DebugCategories.CPROGRESS);
            _itemData = null;
            WWWCacheLoader.LoadFromCacheOrDownload("ItemData.json",
                ItemDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
        }

        if (!_completedGameServicesData)
        {
            Common.OutputAppendText("cSTEP 5e", (uint)Common.DebugCategories.CPROGRESS);
            _gameServicesData = null;
            WWWCacheLoader.LoadFromCacheOrDownload("GameServicesData.json",
                GameServicesDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
        }

        // Start data is requested only when it has not been processed yet and no such message is
        // already queued. The queue is reset first, which drops anything else waiting in it.
        if (!_completedLoadGameStartData && !_serverPhp.DoesServerMessageQueueContainGetGameStartData())
        {
            Common.OutputAppendText("cSTEP 5f", (uint)Common.DebugCategories.CPROGRESS);
            _serverPhp.ResetServerMessageQueue();
            GetGameStartData();
        }
        // Stamped on every call, which restarts the timeout that CheckForRetryDownloadData
        // measures.
        _lastDataDownloadRequestTime = Time.time;
    }

    //--------------------------------------------------
    /// <summary>
    /// If for any reason the client cannot connect to the server
    /// this function is called and begins a loop attempting to initialise
    /// the connection again if the player selects 'retry'.
    /// </summary>
    private void RetryInitialServerConnect()
    {
        // Listeners hear about the failure before the alert appears. The alert has only a Retry
        // button, so start-up cannot continue until a connection succeeds.
        if (ServerInitialiseFailedEvent != null)
        {
            ServerInitialiseFailedEvent(this, EventArgs.Empty);
        }

        AlertManager.ShowAlert(
            Loc.T("Cannot connect to game server. Please check your internet connection and retry.", "IDS_CONNECTION_RETRY"),
            null, AlertClass.Type.ALERT_INFO,
            new ButtonSpecifier[] { new ButtonSpecifier(Loc.T("Retry", "IDS_RETRY"), RetryServerConnectYesButtonClickHandler) });
    }

    /// <summary>
    /// Re-initialises with the same response handler, so the check-and-retry loop repeats until the
    /// server answers with a usable body.
    /// </summary>
    private void RetryServerConnectYesButtonClickHandler()
    {
        _serverRetryConnect++;
        _allowServerOffline = false;

        _serverPhp.Initialise(ServerConnectResponseHandler);
    }

    //--------------------------------------------------
    /// <summary>
    /// Checks to see if the client version conforms with whatever schema the server is expecting.
    /// </summary>
    /// <param name="inMinVersion"></param>
    /// <returns></returns>
    private bool CheckMinimumClientVersion(string inMinVersion)
    {
        // True when Common.CompareVersionNumbers returns a negative value for
        // GameController.Version against the minimum. The caller treats that as a client too old
        // to continue.
        bool isClientVersionTooOld =
            Common.CompareVersionNumbers(GameController.Version, inMinVersion) < 0;
        return isClientVersionTooOld;
    }

    //--------------------------------------------------
    /// <summary>
    /// Opens the app store for the client to update the game version.
    /// </summary>
    public void ShowClientNeedsToBeUpdated()
    {
        // Shows an Android-only message. The alert's OK button opens the store page, and the pond
        // is paused behind the alert.
        string title = Loc.T("New version available", "IDS_NEW_VERSION_TITLE");

        string body = string.Empty;

        body = Loc.T("Please download the newest version from the Google Play Store.", "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY");

        AlertManager.ShowAlertOk(body, title, AlertClass.Type.ALERT_STOP,ShowAppUpdatePageForGame);
        PondClass.Paused = true;
    }

    //--------------------------------------------------
    /// <summary>
    /// Opens the app store within the client app.
    /// If this fails, shows the update client screen again.
    /// </summary>
    private void ShowAppUpdatePageForGame()
    {
        // The url is always the Google Play address here. After the store opens, the update alert
        // is shown again, so the player can never dismiss it and keep playing.
        string url = null;
        url = GOOGLE_PLAY_STORE_APP_URL;
        if (url != null)
        {
            OpenURL.OpenURLScheme(url);
        }

        ShowClientNeedsToBeUpdated();
    }

    /// <summary>
    /// Schedules the feedback info panel 15 seconds later. It does so only while the current pond
    /// fish is Fid 1 or 2, the app is not yet rated, and at least a day has passed since the last
    /// ask.
    /// </summary>
    public void CheckCanAskForPlayerFeedback()
    {
        if (GameData.CurrentPondFish.Fid == 1 ||
            GameData.CurrentPondFish.Fid == 2)
        {  // only pay an info panel after playing with the first or second fish
            if (!FlagAppRated && GameData.SecondsSinceLastAskPlayerRateUsTime >= Common.SECONDS_PER_DAY)
            {  // only show this every day
                CoroutineUtility.DelayCall(15, InfoPanelToAskForPlayerFeedback);
            }
        }
    }

    /// <summary>
    /// Say 'hello' to the player, and ask if they like the game
    /// </summary>
    private void InfoPanelToAskForPlayerFeedback()
    {
        InfoPanelControllerClass.InitialiseUniqueInfoPanel(typeof(InfoPanelPlayerFeedbackClass), InfoPanelControllerClass.DEFAULT_DISPLAY_SECONDS);
    }

    /// <summary>
    /// Shows the three-choice feedback alert and records the ask time immediately, whichever button
    /// is pressed, so the daily limit in CheckCanAskForPlayerFeedback counts from now. The
    /// analytics value is ServerTimeNow minus the account's UserCreatedTime.
    /// </summary>
    public void AskForPlayerFeedback()
    {
        Obj.AnalyticsTrackFTUE("ask_for_feedback", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);
        FirebaseAnalyticsClass.LogTutorial(false);

        AlertManager.ShowAlert(Loc.T("Do you need any help, or would you like to rate us?", "IDS_GIVE_US_FEEDBACK_MESSAGE"),
            Loc.T("Please give us your feedback", "IDS_GIVE_US_FEEDBACK_TITLE"), AlertClass.Type.ALERT_INFO,
            new ButtonSpecifier[] { new ButtonSpecifier(Loc.T("Cancel", "IDS_CANCEL"), OnCancelButtonTriggered, true),
            new ButtonSpecifier(Loc.T("Support", "IDS_HELP_SUPPORT"), OnSupportButtonTriggered),
            new ButtonSpecifier(Loc.T("Rate Us", "IDS_RATE_US"), RateGameHandler)});

        GameData.SetNowAsLastAskPlayerRateUsTime();
    }

    protected void OnCancelButtonTriggered()
    {
        Obj.AnalyticsTrackFTUE("ask_for_feedback_cancel", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);
    }

    /// <summary>
    /// Support needs the server. Offline, this only shows a notice. Online, it clears the
    /// new-support-messages flag before opening the support popup.
    /// </summary>
    protected void OnSupportButtonTriggered()
    {
        Obj.AnalyticsTrackFTUE("ask_for_feedback_support", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);

        if (ServerPhp.ServerIsOffline)
        {
            AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
        }
        else
        {
            Obj.FlagNewSupportMessages = false;
            PopupSupportClass popup = GameController.Obj.GetPopup<PopupSupportClass>();
            popup.Show();
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// Redirect player to the installed apps store
    /// to rate the game
    /// </summary>
    public void RateGameHandler()
    {
        // Opening the store sets FlagAppRated straight away, which stops
        // CheckCanAskForPlayerFeedback from asking again. Whether the player actually leaves a
        // rating is not known here.
        Obj.AnalyticsTrackFTUE("ask_for_feedback_rate", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);

        string url = null;
        url = GOOGLE_PLAY_STORE_APP_URL;
        if (url != null)
        {
            OpenURL.OpenURLScheme(url);
            FlagAppRated = true;
        }
    }

    /// <summary>
    /// Runs when the server's clientVersions table arrives. If PlatformInterfaceClass.DeviceId
    /// differs from the profile's PlatformId, the profile takes PlatformInterfaceClass.Uid as its
    /// Uid and DeviceId as its PlatformId, and both values are sent to the server.
    /// </summary>
    private void UpdatePlayerUid()
    {
        UserProfileClass playerProfile = _gameData.PlayerProfile;
        string playerUid = PlatformInterfaceClass.Uid;
        string deviceId = PlatformInterfaceClass.DeviceId;

        if (playerProfile != null && deviceId != playerProfile.PlatformId)
        {
            string previousUid = (playerProfile.Uid != null) ? playerProfile.Uid : string.Empty;

            Common.OutputAppendText("Changing playerUid from " + previousUid + " to " + playerUid, (uint)Common.DebugCategories.LOGIN);
            playerProfile.Uid = playerUid;
            playerProfile.PlatformId = deviceId;
            string platform = DeviceDetailsClass.Obj.Platform;
            SetPlayerInfo(playerUid, deviceId, platform);
        }
    }

    /// <summary>
    /// A null uid is reported as a non-silent error, which resets the game, but the values are
    /// still forwarded to ServerPhp.
    /// </summary>
    private void SetPlayerInfo(string inPlayerUid, string inPlatformUid, string inPlatform)
    {
        if (inPlayerUid == null || inPlatformUid == null)
        {
            HandleError("ServerInterfaceClass.SetPlayerInfo received invalid data: inPlayerUid - " + inPlayerUid + " inPlayerPlatformUid - " + inPlatformUid);
        }

        ServerPhp.SetPlayerInfo(inPlayerUid, inPlatformUid, inPlatform);
    }

    //--------------------------------------------------
    /// <summary>
    /// Handles time-based events and touches on-screen.
    /// </summary>
    public void FrameUpdate()
    {
        // Called every frame. Communication ticks are timed with Time.time in seconds, while game
        // logic uses Common.getTimer milliseconds since construction.
        float realTimeNowSeconds = Time.time;

        // After a tick, the catch-up loop moves _communicationsTickLast forward in whole intervals
        // until it passes now. CommunicationsTickHandler normally sets it to now itself, so the
        // loop matters when the handler returns early. Example: interval 30, last 0, now 95 with
        // no pond fish; last becomes 30, then 60, then 90, so the next attempt is at 120.
        if (realTimeNowSeconds >= _communicationsTickLast + _communicationsTickInterval)
        {
            CommunicationsTickHandler();

            // make sure that the catch-up loop below always advances
            if (_communicationsTickInterval < 20)
            {
                // A floor of 20 seconds, so a zero or very small interval cannot make the loop
                // below spin forever.
                _communicationsTickInterval = 20;
            }

            while (realTimeNowSeconds >= _communicationsTickLast + _communicationsTickInterval)
            {
                _communicationsTickLast += _communicationsTickInterval;
            }
        }

        if (_serverPhp != null)
        {
            _serverPhp.FrameUpdate();
        }

        // The code below here is game logic that should run at 30fps - using the original frame rate for this is pretty important
        int tick = Common.getTimer() - Obj.GetGameStartTime();

        // On the first frame the previous tick is set to the current one. The first delta is
        // therefore 0 rather than the whole time since construction.
        if (_lastUpdateTick == 0)
        {
            _lastUpdateTick = tick;
        }

        // Example: a previous tick of 1000 and a current tick of 1033 give deltaMS 33 and
        // deltaSeconds 0.033.
        float deltaMS = tick - _lastUpdateTick;
        float deltaSeconds = deltaMS / 1000;

        _lastUpdateTick = tick;

        // Touches are processed before the ponds update within the same frame.
        InputEventHandlersClass.FrameUpdate_ProcessTouch();

        if (ZenPondClass.Obj != null)
        {
            ZenPondClass.Obj.FrameUpdate(deltaSeconds, tick);
        }

        if (DragonPondClass.Obj != null)
        {
            DragonPondClass.Obj.FrameUpdate(deltaSeconds, tick);
        }

        PondClass.Obj.FrameUpdate();

        // Reachability is polled at most once per REACHABILITY_CHECK_INTERVAL and forwarded to
        // ServerPhp only when it changes.
        if (ServerPhp != null && realTimeNowSeconds > _lastInternetReachabilityCheck + REACHABILITY_CHECK_INTERVAL)
        {
            _lastInternetReachabilityCheck = realTimeNowSeconds;

            bool nowOnline = (Application.internetReachability != NetworkReachability.NotReachable);

            if (_internetReachable != nowOnline)
            {
                _internetReachable = nowOnline;
                ServerPhp.InternetReachableNow = _internetReachable;
            }
        }
    }

    /// <summary>
    /// Meant to be polled. It offers the retry alert when some non-localisation data is still
    /// missing DATA_LOAD_TIMEOUT_SECONDS after the last request, unless an alert is already
    /// showing. Example: a request at 5.0 s that is still incomplete at 25.1 s brings up the alert.
    /// Retry clears the alert field and calls TryGetAllGameData, which restamps the request time.
    /// </summary>
    public void CheckForRetryDownloadData()
    {
        if (!AllNonLocServerDataLoaded &&
            _lastDataDownloadRequestTime > 0 &&
            Time.time - _lastDataDownloadRequestTime > DATA_LOAD_TIMEOUT_SECONDS &&
            _loadingScreenDataLoadAlert == null)
        {
            AskForRetry(TryGetAllGameData);
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// Collects friends (as GC / GWallet uids) data from database.
    /// 
    /// NOTE:  
    /// If you add/remove any frined(s) after this point, the data may become incorrect.
    /// 
    /// </summary>
    public void GetServerFriendsData(float inSecondsTimeout)
    {
        // A non-empty list fetched less than MINIMUM_GET_SERVER_FRIENDS_DATA_SECONDS ago raises
        // the ready event at once, without a server call. Example: fetched at 100 s and asked
        // again at 102 s, 2 is below 3 so the cache is used; asked at 103 s, it fetches again.
        if (SecondsSinceLastGetServerFriendsData() < MINIMUM_GET_SERVER_FRIENDS_DATA_SECONDS && _serverFriendsData != null && _serverFriendsData.Count > 0)
        {
            if (ServerFriendsDataReadyEvent != null)
            {
                ServerFriendsDataReadyEvent(this, EventArgs.Empty);
            }
        }
        else
        {
            // This per-request subscription is removed in the complete handler, which the timeout
            // also calls with nulls.
            _serverPhp.ServerResponseGetServerFriendsData += GetServerFriendsData_CompleteHandler;

            _timeOfLastGetServerFriendsData = (int)Time.unscaledTime;

            _serverPhp.GetServerFriendsData();
            AlertManager.ShowWaitingForServerAlert(Loc.T("Retrieving friends data...", "IDS_WFS_GET_FRIENDS_DATA"), GetServerFriendsDataTimeout, inSecondsTimeout);
        }
    }

    /// <summary>
    /// Treats the timeout as a reply with no data, so listeners still get the ready event with
    /// whatever list is cached.
    /// </summary>
    private void GetServerFriendsDataTimeout()
    {
        GetServerFriendsData_CompleteHandler(null, null);
    }

    /// <summary>
    /// Unsubscribes first, so a reply that arrives after the timeout is ignored. An ok reply
    /// replaces the whole list. Any other result leaves the list as it was and raises no event. A
    /// null event, meaning the timeout, raises the event with the old list.
    /// </summary>
    public void GetServerFriendsData_CompleteHandler(object inSender, ServerResponseEventArgs inEvent)
    {
        Obj.ServerPhp.ServerResponseGetServerFriendsData -= GetServerFriendsData_CompleteHandler;

        AlertManager.HideWaitingForServerAlert();

        if (inEvent != null)
        {
            URLVariables data = inEvent.data;
            string result = data.getSingleValue("result");

            if (result == "ok")
            {
                _serverFriendsData.Clear();

                JSONArray friends = JSON.Parse(data.getSingleValue("friends")).AsArray;
                foreach (JSONClass friend in friends)
                {
                    _serverFriendsData.Add(friend);
                }

                if (ServerFriendsDataReadyEvent != null)
                {
                    ServerFriendsDataReadyEvent(this, EventArgs.Empty);
                }
            }
        }
        else
        { // TIMED OUT!
            if (ServerFriendsDataReadyEvent != null)
            {
                ServerFriendsDataReadyEvent(this, EventArgs.Empty);
            }
        }
    }

    public List<JSONClass> ServerFriendsData
    {
        get { return _serverFriendsData; }
    }

    /// <summary>
    /// Removes only the first entry whose uid matches. If nothing matches, the list is unchanged.
    /// </summary>
    public void RemoveServerFriend(string inFriendUid)
    {
        for (int i = 0; i < _serverFriendsData.Count; ++i)
        {
            if (_serverFriendsData[i]["uid"].Value == inFriendUid)
            {
                _serverFriendsData.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Returns whole seconds, since both values are truncated unscaledTime.
    /// </summary>
    private int SecondsSinceLastGetServerFriendsData()
    {
        return (int)Time.unscaledTime - _timeOfLastGetServerFriendsData;
    }

    /// <summary>
    /// Resets local state and rewinds the step to 5 directly, because the setter only moves
    /// forward. It also clears the start-data flag, so the restored account's data passes through
    /// GetGameStartData_CompleteHandler and the normal load gate. The other downloaded files stay
    /// loaded.
    /// </summary>
    public void RestoreAccount(string inUid)
    {
        PrepareForGameReset();
        _currentCStep = 5;
        _completedLoadGameStartData = false;

        _pendingRestoreGameMessage = _serverPhp.RestoreGameOverExistingID(inUid);

        _pendingRestoreGameMessage.ServerResponseForQueuedMessage += GetGameStartData_CompleteHandler;

        AlertManager.ShowWaitingForServerAlert(Loc.T("Restoring Game...", "IDS_WFS_RESTORING_GAME"), RestoreAccountTimeoutHandler, DATA_LOAD_TIMEOUT_SECONDS);
    }

    /// <summary>
    /// On timeout the reply handler is detached, so a late answer is ignored, and a normal refresh
    /// is requested instead.
    /// </summary>
    private void RestoreAccountTimeoutHandler()
    {
        AlertManager.HideWaitingForServerAlert();

        if (_pendingRestoreGameMessage != null)
        {
            _pendingRestoreGameMessage.ServerResponseForQueuedMessage -= GetGameStartData_CompleteHandler;
        }

        RequestGameRefresh();
    }

    /// <summary>
    /// Every reply, including those for later refreshes, goes through
    /// GetGameStartData_CompleteHandler.
    /// </summary>
    public void GetGameStartData()
    {
        Common.OutputAppendText("\n GetGameStartData(): calling Php.GetGameStartData.", (uint)Common.DebugCategories.SERVERCOMMS);
        _serverPhp.GetGameStartData().ServerResponseForQueuedMessage += GetGameStartData_CompleteHandler;
    }

    /// <summary>
    /// Results ok and ok_newUser are processed. ok_unauthorized shows a stop alert with no buttons,
    /// stored as the loading alert so that no retry alert is stacked on it. Any other result is a
    /// non-silent error, which resets the game. A missing response or missing data is ignored.
    /// </summary>
    private void GetGameStartData_CompleteHandler(object sender, EventArgs e)
    {
        ServerResponseEventArgs serverResponse = (ServerResponseEventArgs)e;
        Common.OutputAppendText("\n Game.as::GetGameStartData_CompleteHandler: start", (uint)Common.DebugCategories.SERVERCOMMS);
        if (serverResponse != null && serverResponse.data != null)
        {
            URLVariables data = serverResponse.data;
            string result = data.getSingleValue("result");


            if (result == "ok" || result == "ok_newUser")
            {
                ProcessGameStartData(data);
            }
            else if (result == "ok_unauthorized")
            {
                _loadingScreenDataLoadAlert = AlertManager.ShowAlert(
                    "You are not authorised to use this game server. Please talk to Sam.",
                    null, AlertClass.Type.ALERT_STOP, null);
            }
            else
            {
                HandleError("GetGameStartData_CompleteHandler: unknown result value " + result);
            }
        }
    }

    /// <summary>
    /// Shows a single-button alert and remembers it, so CheckForRetryDownloadData does not open
    /// another. The button clears that field before running the retry, so a retry that times out
    /// again can raise a fresh alert.
    /// </summary>
    public void AskForRetry(UnityAction inRetryFunction)
    {
        _loadingScreenDataLoadAlert = AlertManager.ShowAlert(
            Loc.T("Some files are taking longer than usual to download.\nPlease tap retry to reload the game.", "IDS_GAMESTART_CONNECT_SERVER"),
            null, AlertClass.Type.ALERT_INFO,
            new ButtonSpecifier[] {
                new ButtonSpecifier(Loc.T("Retry", "IDS_RETRY"), delegate
                {
                    _loadingScreenDataLoadAlert = null;
                    inRetryFunction();
                })
            });
    }

    private void ProcessGameStartData(URLVariables inData)
    {
        // Realtime and the server's 't' are captured together. ServerTimeNow adds the realtime
        // elapsed since this moment to 't'. Without 't', the device's UTC clock is used instead
        // and a silent error is logged.
        _unityRealTimeAtStartup = Time.realtimeSinceStartup;

        string serverTime = inData.getSingleValue("t", true);
        if (serverTime != null)
        {
            _serverTimeAtGameStart = int.Parse(serverTime);
        }
        else
        {
            HandleError("ProcessGameStartData() did not receive a single time value 't'.", true);
            _serverTimeAtGameStart = Common.ConvertToUnixTimestampInt(DateTime.UtcNow);
        }

        // The data is only stored here. GameData.LoadPendingData applies it inside
        // CheckForDataAndAssetsLoadComplete once everything else is ready.
        _gameData.PendingData = inData;
        _isNewUser = (inData.getSingleValue("result") == "ok_newUser");

        Common.OutputAppendText("complete cSTEP 5f", (uint)Common.DebugCategories.CPROGRESS);
        _completedLoadGameStartData = true;
        CheckForDataAndAssetsLoadComplete();
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself, records the flag and re-checks the load gate.
    /// </summary>
    void OnMainSceneLoadedWithClientAndServerABsHandler(object o, EventArgs e)
    {
        ZKGameInitialiser.OnMainSceneLoadedWithClientAndServerABs -= OnMainSceneLoadedWithClientAndServerABsHandler;
        _mainSceneLoadedWithClientAndServerABs = true;
        CheckForDataAndAssetsLoadComplete();
    }

    /// <summary>
    /// The same one-shot pattern, for the GameController awake coroutine.
    /// </summary>
    void OnGameControllerAwakeCoroutineCompletedHandler(object o, EventArgs e)
    {
        GameController.OnAwakeCoroutineCompleted -= OnGameControllerAwakeCoroutineCompletedHandler;
        _gameControllerAwakeCoroutineCompleted = true;
        CheckForDataAndAssetsLoadComplete();
    }

    /// <summary>
    /// The shared verdict for downloaded files and for the localisation load. Only a successful
    /// download or a hash mismatch counts as usable, and a hash mismatch or a failed URL-and-hash
    /// lookup is also reported as a silent error. Any other outcome returns false with no report,
    /// which leaves the caller's completion flag unset so the retry path applies.
    /// </summary>
    public static bool ProcessServerFileLoadResult(WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
    {
        // If local cache has an old copy, continue
        // the assumption is the server version is kept close enough that gameplay won't be interrupted
        if (inOutcome == WWWCacheLoader.FileLoadOutcome.ERROR_HASH_MISMATCH || inOutcome == WWWCacheLoader.FileLoadOutcome.ERROR_FAILED_TO_RETRIEVE_URL_AND_HASH)
            HandleError(inMsg, true);

        bool fileReadyForUse = inOutcome == WWWCacheLoader.FileLoadOutcome.SUCCESSFUL_DOWNLOAD || inOutcome == WWWCacheLoader.FileLoadOutcome.ERROR_HASH_MISMATCH;
        return fileReadyForUse;
    }

    private void PondDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
    {
        // The completion check drops duplicate callbacks, such as a retry's download finishing
        // after the first one already succeeded.
        if (_completedPondData)
            return;

        if (ProcessServerFileLoadResult(inOutcome, inMsg))
        {
            string jsonStr = Encoding.UTF8.GetString(inBytes);
            _pondData = JSON.Parse(jsonStr);

            // This needs to be called immediately, because the initial localization is done with its contents!
            FishNamesClass.Initialize(_pondData);

            _completedPondData = true;
            if (LoadingScreenEvent != null)
            {
                LoadingScreenEvent(LoadingPhase.DOWNLOADING_PONDDATA_JSON, 1);
            }

            CheckForDataAndAssetsLoadComplete();


            // Both essence bounds are needed. If either one is missing, DragonPondClass keeps its
            // own values.
            if (_pondData.ContainsKey("dragonRealmMinEssence") && _pondData.ContainsKey("dragonRealmMaxEssence"))
            {
                DragonPondClass.SetDragonRealmMinMaxEssenceCounts(_pondData["dragonRealmMinEssence"].AsInt,
                    _pondData["dragonRealmMaxEssence"].AsInt);
            }
            else
            {
                // use defaults
            }

            // Ad limits come from PondData. A login-day threshold of 0 makes the matching
            // HaveEnoughLoginDaysPassed property true from the start, and MaxRewardedAdsPerDay
            // caps HaveMaximumDailyRewardedAdsBeenShown.
            DaysBeforeBannerAds = _pondData["daysBeforeBannerAds"].AsInt;
            DaysBeforeInterstitialAds = _pondData["daysBeforeInterstitialAds"].AsInt;
            DaysBeforeRewardedAds = _pondData["daysBeforeRewarded"].AsInt;
            MaxRewardedAdsPerDay = _pondData["maxRewardedAdsPerDay"].AsInt;
        }
    }

    private void GemsDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
    {
        // Same guard and verdict as the pond handler; the gems file adds no extra fields.
        if(_completedGemsData)
            return;

        if (ProcessServerFileLoadResult(inOutcome, inMsg))
        {
            string jsonStr = Encoding.UTF8.GetString(inBytes);
            _gemsData = JSON.Parse(jsonStr);

            _completedGemsData = true;
            if (LoadingScreenEvent != null) {
                LoadingScreenEvent.Invoke(LoadingPhase.DOWNLOADING_GEMSDATA_JSON, 1);
            }

            CheckForDataAndAssetsLoadComplete();
        }
    }

    /// <summary>
    /// Returns the pearls array from ItemData. CheckForDataAndAssetsLoadComplete passes it to the
    /// store, so ItemData must be loaded before this is called.
    /// </summary>
    public JSONNode GetItemDataPearls()
    {
        return ItemData["pearls"].AsArray;
    }

    public JSONNode GetItemDataEssences()
    {
        return ItemData["essence"];
    }

    private void ItemDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
    {
        if (_completedItemData)
            return;

        if (ProcessServerFileLoadResult(inOutcome, inMsg))
        {
            string jsonStr = Encoding.UTF8.GetString(inBytes);
            _itemData = JSON.Parse(jsonStr);

            // Scans backwards and stops at the first hit, so when several items have id SLT, the
            // last one in the file supplies the slot prices. For example, a price of "10,20,40"
            // gives three strings.
            JSONArray itemArray = _itemData["items"].AsArray;
            for (int i = itemArray.Count - 1; i >= 0; --i)
            {
                JSONNode itemObj = itemArray[i];
                if (itemObj["id"].Value == "SLT")
                {
                    _slotPriceList = itemObj["price"].Value.Split(',');
                    break;
                }
            }

            // --------------------------------------------------
            // 
            // DECORATIONS
            // -------------------------------------------------- 
            if (_itemDataDecorations != null)
            {
                // Cleared and reused on a reload; created on the first load.
                _itemDataDecorations.Clear();
            }

            if (_itemDataDecorations == null)
            {
                _itemDataDecorations = new Dictionary<int, JSONNode>();
            }

            JSONArray decArray = _itemData["decorations"].AsArray;
            for (int i = 0, len = decArray.Count; i < len; ++i)
            {
                // The index is read from the node that CheckForAdditionalArray returns, but the
                // dictionary stores the raw array element. A repeated index keeps its first entry
                // and drops the rest.
                JSONNode decorationNode = ZenPondDecorationManagerClass.CheckForAdditionalArray(decArray[i]);

                int index = decorationNode["index"].AsInt;
                if (!_itemDataDecorations.ContainsKey(index))
                {
                    _itemDataDecorations.Add(index, decArray[i]);
                }
            }
            // -------------------------------------------------- 


            if (LoadingScreenEvent != null)
            {
                LoadingScreenEvent(LoadingPhase.DOWNLOADING_ITEMDATA_JSON, 1);
            }

            // The flag is set only after the decoration table is built, so the load gate never
            // sees item data without it.
            _completedItemData = true;
            CheckForDataAndAssetsLoadComplete();
        } 
    }

    private void GameServicesDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
    {
        if (_completedGameServicesData)
            return;

        if (ProcessServerFileLoadResult(inOutcome, inMsg))
        {
            string jsonStr = Encoding.UTF8.GetString(inBytes);
            _gameServicesData = JSON.Parse(jsonStr);

            _completedGameServicesData = true;

            // If game services signed in before this file arrived, achievements and leaderboards
            // sync now. Otherwise the services connected event does it later.
            if (GameServicesClass.Initialised && GameServicesClass.Authenticated)
            {
                SyncAchievementsAndLeaderboards();
            }

            if (LoadingScreenEvent != null) {
                LoadingScreenEvent.Invoke(LoadingPhase.DOWNLOADING_GAMESERVICESDATA_JSON, 1);
            }

            CheckForDataAndAssetsLoadComplete();
        }
    }

    /// <summary>
    /// REACHABILITY_CHECK_INTERVAL paces FrameUpdate's reachability poll. DATA_LOAD_TIMEOUT_SECONDS
    /// is both the loader timeout and the delay before the retry alert.
    /// </summary>
    const float REACHABILITY_CHECK_INTERVAL = 1f; // seconds
    const float DATA_LOAD_TIMEOUT_SECONDS = 20;

    /// <summary>
    /// Localisation is not included here; the load gate checks Loc.Loaded separately.
    /// </summary>
    private bool AllNonLocServerDataLoaded
    {
        get { return _completedPondData && _completedGemsData && _completedItemData && _completedGameServicesData && _completedLoadGameStartData; }
    }

    /// <summary>
    /// The single gate that every completion handler calls. It waits until all data, localisation,
    /// the awake coroutine and the main scene with its asset bundles are ready, and any loading
    /// screen is ready to close. Then, only at step 5, it applies the pending start data, sets up
    /// the store and tick rate, hooks game services, moves to step 6 and prepares the game. At any
    /// other step it logs silently and does nothing.
    /// </summary>
    public void CheckForDataAndAssetsLoadComplete()
    {
        if (AllNonLocServerDataLoaded
            && Loc.Loaded
            && _gameControllerAwakeCoroutineCompleted
            && _mainSceneLoadedWithClientAndServerABs)
        {
            if (ScreenLoadingClass.Obj == null || ScreenLoadingClass.Obj.ReadyToCloseLoadingScene)
            {
                if (_currentCStep == 5)
                {
                    if (GameData.HasPendingData)
                    {
                        // A failure while applying the data is logged silently, and start-up stops
                        // without moving to step 6.
                        try
                        {
                            GameData.LoadPendingData();
                        }
                        catch (Exception e)
                        {
                            HandleError("[catch GameClass::LoadPendingData] Error " + e.GetType() + ", stacktrace:" + e.StackTrace + ", " + e.Message, true);
                            return;
                        }
                    }
                    else
                    {
                        HandleError("Calling GameClass::CheckForDataAndAssetsLoadComplete when HasPendingData is false", true);
                        return;
                    }

                    if (_loadingScreenDataLoadAlert != null)
                    {
                        _loadingScreenDataLoadAlert.Destroy();
                        _loadingScreenDataLoadAlert = null;
                    }

                    // The store receives one array: every pearl item, followed by the essence node
                    // and the decorations node as two extra elements. It starts only once per
                    // process, since later passes find IAP already initialised.
                    JSONNode itemPricesArray = GetItemDataPearls();					// START IAP
                    if (itemPricesArray != null && !IAP.Obj.IsInitialized())
                    {
                        int numItems = itemPricesArray.Count;
                        JSONArray allPricesArray = new JSONArray();
                        for (int itemCounter = 0; itemCounter < numItems; itemCounter++)
                        {
                            allPricesArray.Add(itemPricesArray[itemCounter]);
                        }
                        allPricesArray.Add(ItemData["essence"]);
                        allPricesArray.Add(ItemData["decorations"]);
                        IAP.Obj.StartStore(allPricesArray);
                    }															// END IAP

                    // Tick periods in milliseconds, defaulting to 30000 and 90000 unless PondData
                    // overrides them. Players with preference bit 64, the FlagPayingPlayer bit,
                    // get the shorter one. Example: normalQualityInterval 60000 for a non-paying
                    // player gives a 60 second tick.
                    int ticktimeHiPkt = 30000;
                    int ticktimeLoPkt = 90000;


                    JSONNode pondData = Obj.PondData;
                    if (pondData != null)
                    {
                        if (pondData.ContainsKey("highQualityInterval"))
                        {
                            ticktimeHiPkt = pondData["highQualityInterval"].AsInt;
                        }

                        if (pondData.ContainsKey("normalQualityInterval"))
                        {
                            ticktimeLoPkt = pondData["normalQualityInterval"].AsInt;
                        }

                        GeneticsClass.LoadGeneticColorData(pondData);
                    }

                    int msBetweenTicks = ticktimeLoPkt;
                    bool payingPlayer = (GameData.PreferenceFlags & 64) != 0;
                    if (payingPlayer)
                    {
                        msBetweenTicks = ticktimeHiPkt;
                    }

                    CommunicationsStartTicking(msBetweenTicks);

                    // The handler is removed and then added, so repeated passes through this gate
                    // never stack it. If services are already connected, the sync runs now.
                    GameServicesClass.ServiceConnectedEvent -= TrySyncGameServicesAndReportIdToServer;
                    GameServicesClass.ServiceConnectedEvent += TrySyncGameServicesAndReportIdToServer;
                    if (GameServicesClass.Authenticated && !string.IsNullOrEmpty(GameServicesClass.Id))
                    {
                        TrySyncGameServicesAndReportIdToServer(null, EventArgs.Empty);
                    }

                    Common.OutputAppendText("cSTEP 6", (uint)Common.DebugCategories.CPROGRESS);
                    // The step is known to be 5 here, so assigning 6 passes the setter's one-step
                    // rule.
                    CurrentCStep = 6;
                    PrepareToStartGame();
                }
                else
                {
                    // ignore this event; player has just reconnected whilst the splash screen is playing
                    // the reconnection code will take care of moving the game flow on
                    // i suspect that this call has been made from a callback that has remained in the code call stack since we were last at this _currentCStep
                    HandleError("Calling GameClass::CheckForDataAndAssetsLoadComplete when _currentCStep is: " + _currentCStep + ", stack trace: " + StackTraceUtility.ExtractStackTrace(), true);
                }
            }
        }
    }
    
    public bool IsNewUser()
    {
        return _isNewUser;
    }

    /// <summary>
    /// Facebook is initialised and its handlers attached only once; later calls do nothing.
    /// </summary>
    private void InitialiseSocialPlatform()
    {
        if (!FacebookClass.Obj.Initialised)
        {
            FacebookClass.Obj.Initialise(HandleError);
            FacebookClass.Obj.FacebookConnectedHandler += FacebookConnectedHandler;
            FacebookClass.Obj.FriendProfilesReceived += FacebookGetFriendProfilesHandler;
        }
    }

    /// <summary>
    /// Always returns true. The real outcome arrives later through FacebookConnectedHandler.
    /// </summary>
    public bool LogIntoOutOfFacebook(bool inLogin)
    {
        if (inLogin)
        {
            FacebookClass.Obj.Connect();
        }
        else
        {
            FacebookClass.Obj.Disconnect();
        }

        return true; // just assume the login / out request will work for now
    }

    /// <summary>
    /// Runs on the game services connected event and from the load gate. It needs both
    /// authentication and a non-empty id before it syncs and records the id.
    /// </summary>
    private void TrySyncGameServicesAndReportIdToServer(object sender, EventArgs e)
    {
        if (GameServicesClass.Authenticated && !string.IsNullOrEmpty(GameServicesClass.Id)) {
            TrySyncAchievementsAndLeaderboard();
            AddGameServicesIdToCurrentSessionAction();
        }
    }

    /// <summary>
    /// Skips the sync until the game services file has loaded. GameServicesDataLoadCompleteHandler
    /// handles that later case.
    /// </summary>
    private static void TrySyncAchievementsAndLeaderboard()
    {
        if (Obj != null && Obj.GameData != null && Obj._gameServicesData != null)
        {
            Obj.SyncAchievementsAndLeaderboards();
        }
    }

    /// <summary>
    /// Queues SET_GPG_ID in the current session only when the id differs from the one the server
    /// already has, so repeated connections add no duplicate actions. The action goes out with the
    /// next regular tick.
    /// </summary>
    private void AddGameServicesIdToCurrentSessionAction()
    {
        if (_gameData != null && _gameData.SessionQueue != null)
        {
            InfoPanelControllerClass.RemoveUniqueInfoPanel(typeof(InfoPanelAccountLoginClass));

            if (_gameData.ServerGameServicesUid != GameServicesClass.Id)
            {
                _gameData.ServerGameServicesUid = GameServicesClass.Id;

                string action = "SET_GPG_ID|";
                _gameData.CurrentSession.AddAction(action + GameServicesClass.Id);
            }
        }
    }

    public void SyncAchievementsAndLeaderboards()
    {
        if (Obj != null && Obj.GameData != null)
        {
            Obj.GameData.SynchroniseAchievementsToSocialPlatform();
            Obj.GameData.SynchroniseLeaderboardsToSocialPlatform();
        }
    }

    /// <summary>
    /// In release mode, exceptions are caught and reported as non-silent errors, which reset the
    /// game. Otherwise they propagate to the caller.
    /// </summary>
    private void FacebookConnectedHandler(object sender, EventArgs e)
    {
        if (!DeviceDetailsClass.Obj.InReleaseMode)
        {
            FacebookConnectedHandler_call();
        }
        else
        {
            try
            {
                FacebookConnectedHandler_call();
            }
            catch (Exception err)
            {
                HandleError("[catch SocialPlatformConnectedHandler] Error " + err.GetType() + ", " + err.Message + ", " + err.StackTrace, false);
            }
        }
    }

    /// <summary>
    /// Acts only when Facebook is connected. A changed Facebook uid is recorded as a
    /// SET_FACEBOOK_ID action and sent with an immediate tick instead of waiting for the timer. It
    /// then stores the profile picture URL and requests friend profiles, whose reply reaches
    /// FacebookGetFriendProfilesHandler.
    /// </summary>
    private void FacebookConnectedHandler_call()
    {
        Common.OutputAppendText("SocialPlatformConnectedHandler() Facebook", (uint)Common.DebugCategories.SOCIALPLATFORM);

        if (FacebookClass.Obj.Connected)
        {
            if (_gameData != null && _gameData.SessionQueue != null)
            {
                InfoPanelControllerClass.RemoveUniqueInfoPanel(typeof(InfoPanelAccountLoginClass));

                if (_gameData.ServerFacebookUid != FacebookClass.Obj.SocialPlatformUid)
                {
                    _gameData.ServerFacebookUid = FacebookClass.Obj.SocialPlatformUid;
                    _gameData.CurrentSession.AddAction("SET_FACEBOOK_ID|" + FacebookClass.Obj.SocialPlatformUid);
                    CommunicationsTickHandler();
                }
            }

            if (_gameData.PlayerProfile != null)
            {
                _gameData.PlayerProfile.PictureUrl = FacebookClass.Obj.MyPictureURL;
            }

            FacebookClass.Obj.GetFriendProfiles();
        }
    }

    /// <summary>
    /// Merges the social friend list into the game data, then logs how many friends there are.
    /// </summary>
    private void FacebookGetFriendProfilesHandler(object sender, EventArgs e)
    {
        _gameData.UpdateFriendsFromSocialData();

        Common.OutputAppendText("SocialPlatformGetFriendProfilesHandler(): You have " + FacebookClass.Obj.FriendsPlatformUids.Count + " friends",
            (uint)Common.DebugCategories.SOCIALPLATFORM);
    }

    /// <summary>
    /// Needs both friends_uid and friends_fbid. The value no_match_found dispatches the
    /// friend-not-player event. Otherwise the uid and fbid pair is saved.
    /// </summary>
    private void UpdateServerFriendsData_CompleteHandler(object o, ServerResponseEventArgs e)
    {
        URLVariables data = e.data;

        string result;
        data.tryGetSingleValue("result", out result);

        if (result == "ok")
        {
            string friendsUid = null;
            data.tryGetSingleValue("friends_uid", out friendsUid);

            string friendsFbid = null;
            data.tryGetSingleValue("friends_fbid", out friendsFbid);

            if (friendsFbid != null && friendsUid != null)
            {
                if (friendsUid == "no_match_found")
                {
                    GameData.DispatchFriendNotPlayerEvent(friendsFbid);
                }
                else
                {
                    GameData.SaveFriendData(friendsUid, friendsFbid);
                }
            }
        }
    }

    /// <summary>
    /// Outcome of CheckZenKoiOneData. TidPlayerTriedToClaim is null when the server returned no
    /// tid, and ClaimableTids lists the tids the reply marked as claimable.
    /// </summary>
    public struct CheckZenKoiOneDataResult
    {
        public enum ResultStatus
        {
            OK,
            OK_NO_ACCOUNT_MATCHING_IDS,
            OK_NO_RESULT
        }

        public readonly ResultStatus Status;
        public readonly int? TidPlayerTriedToClaim;
        public readonly List<int> ClaimableTids;

        public CheckZenKoiOneDataResult(ResultStatus inStatus, int? inTidPlayerTriedToClaim, List<int> inClaimableTids)
        {
            Status = inStatus;
            TidPlayerTriedToClaim = inTidPlayerTriedToClaim;
            ClaimableTids = inClaimableTids;
        }
    }

    public delegate void CheckZenKoiOneDataCompleteCallback(CheckZenKoiOneDataResult inResult);


    /// <summary>
    /// Only one check may be pending. A second call while a callback is stored is logged silently,
    /// and its callback is never invoked. A fresh 10 second waiting alert replaces any current one.
    /// On timeout the callback is dropped and a no-connection notice is shown.
    /// </summary>
    public void CheckZenKoiOneData(int inTid, CheckZenKoiOneDataCompleteCallback inCheckZenKoiOneCompleteCallback)
    {
        if (_checkZenKoiOneCompleteCallback == null)
        {
            _checkZenKoiOneCompleteCallback = inCheckZenKoiOneCompleteCallback;

            _checkZenKoiOneDataQueuedMessage = _serverPhp.CheckZenKoiOneData(inTid);
            _checkZenKoiOneDataQueuedMessage.ServerResponseForQueuedMessage += CheckZenKoiOneData_CompleteHandler;

            AlertManager.HideWaitingForServerAlert();
            AlertManager.ShowWaitingForServerAlert(null, CheckZenKoiOneData_TimeoutHandler, 10f);
        }
        else
        {
            HandleError("Overriding previous _checkZenKoiOneCompleteCallback", true);
        }
    }

    private void CheckZenKoiOneData_TimeoutHandler()
    {
        _checkZenKoiOneDataQueuedMessage.ServerResponseForQueuedMessage -= CheckZenKoiOneData_CompleteHandler;
        _checkZenKoiOneCompleteCallback = null;

        AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
    }

    /// <summary>
    /// Maps the result: ok_noAccountsMatchingIds and ok_noResult to their own statuses, ok to OK,
    /// and any other value to OK_NO_RESULT. On ok, each true flag adds its fixed tid to the
    /// claimable list, and a tid that was the one claimed and is not yet owned is recorded as owned
    /// with count 1. Example: tid 47 with newAllBaseDragons true gives claimable [47] and ownership
    /// of 47. The callback runs once and is cleared, so a new check can start.
    /// </summary>
    private void CheckZenKoiOneData_CompleteHandler(object o, ServerResponseEventArgs e)
    {
        AlertManager.HideWaitingForServerAlert();

        URLVariables data = e.data;

        string serverResult;
        data.tryGetSingleValue("result", out serverResult);

        List<int> claimableTids = new List<int>();
        int tid = -1;
        CheckZenKoiOneDataResult.ResultStatus resultStatus = CheckZenKoiOneDataResult.ResultStatus.OK_NO_RESULT;

        if (serverResult == "ok_noAccountsMatchingIds")
        {
            resultStatus = CheckZenKoiOneDataResult.ResultStatus.OK_NO_ACCOUNT_MATCHING_IDS;
        }
        else if (serverResult == "ok_noResult")
        {
            resultStatus = CheckZenKoiOneDataResult.ResultStatus.OK_NO_RESULT;
        }
        else if (serverResult == "ok")
        {
            data.tryGetSingleIntValue("tid", out tid);

            bool newAllBaseFish = false;
            bool newAllBaseDragons = false;
            bool newAllDragons = false;
            data.tryGetSingleBoolValue("newAllBaseFish", out newAllBaseFish);
            data.tryGetSingleBoolValue("newAllBaseDragons", out newAllBaseDragons);
            data.tryGetSingleBoolValue("newAllDragons", out newAllDragons);

            var decosOwned = Obj.GameData.DecorationsOwned;

            if (newAllBaseFish)
            {
                claimableTids.Add(46);
                if (tid == 46 && !decosOwned.ContainsKey(tid))
                {
                    decosOwned.Add(tid, 1); // just to prevent the being this displayed again
                }
            }
            if (newAllBaseDragons)
            {
                claimableTids.Add(47);
                if (tid == 47 && !decosOwned.ContainsKey(tid))
                {
                    decosOwned.Add(tid, 1); // just to prevent the being this displayed again
                }
            }
            if (newAllDragons)
            {
                claimableTids.Add(48);
                if (tid == 48 && !decosOwned.ContainsKey(tid))
                {
                    decosOwned.Add(tid, 1); // just to prevent the being this displayed again
                }
            }

            resultStatus = CheckZenKoiOneDataResult.ResultStatus.OK;
        }

        if (_checkZenKoiOneCompleteCallback != null)
        {
            var result = tid >= 0
                ? new CheckZenKoiOneDataResult(resultStatus, tid, claimableTids)
                : new CheckZenKoiOneDataResult(resultStatus, null, claimableTids);
            _checkZenKoiOneCompleteCallback(result);
            _checkZenKoiOneCompleteCallback = null;
        }
    }

    /// <summary>
    /// Asks the server for games linked to the logged-in social ids, with an 8 second waiting
    /// alert. The timeout detaches the handler and shows a no-connection notice.
    /// </summary>
    public void GetGamesFromLoggedInSocialIDs()
    {
        GetGamesMatchingSocialIDsQueuedMessage = _serverPhp.GetGamesMatchingSocialIDs();
        GetGamesMatchingSocialIDsQueuedMessage.ServerResponseForQueuedMessage += GetGamesMatchingSocialIDs_CompleteHandler;

        AlertManager.HideWaitingForServerAlert();
        AlertManager.ShowWaitingForServerAlert(null, GetGamesMatchingSocialIDs_TimeoutHandler, 8f);
    }

    private void GetGamesMatchingSocialIDs_TimeoutHandler()
    {
        GetGamesMatchingSocialIDsQueuedMessage.ServerResponseForQueuedMessage -= GetGamesMatchingSocialIDs_CompleteHandler;
        AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
    }

    /// <summary>
    /// Only an ok reply carries the list. Any other result does nothing here, so the waiting
    /// alert's timeout eventually fires.
    /// </summary>
    private void GetGamesMatchingSocialIDs_CompleteHandler(object o, ServerResponseEventArgs e)
    {
        URLVariables data = e.data;

        string serverResult;
        data.tryGetSingleValue("result", out serverResult);

        if (serverResult == "ok")
        {
            string gameListString = string.Empty;
            data.tryGetSingleValue("list", out gameListString);
            SetGameListAndShowRestoreGamePopup(gameListString);
        }
    }

    /// <summary>
    /// A visible waiting alert means the player asked for the list, so the popup opens directly. A
    /// list that arrives in a communication tick goes through TryShowRestoreAlert instead, which
    /// asks the player first.
    /// </summary>
    private void SetGameListAndShowRestoreGamePopup(string inGameListString)
    {
        PopupRestoreGameClass.UpdateDataList(inGameListString);

        if (AlertManager.IsWaitingForServer)
        {
            AlertManager.HideWaitingForServerAlert();
            ShowRestoreGamePopup();
        }
        else
        {
            TryShowRestoreAlert();
        }
    }

    private void ShowRestoreGamePopup()
    {
        PopupRestoreGameClass popup = GameController.Obj.GetPopup<PopupRestoreGameClass>();
        popup.Show();
    }

    /// <summary>
    /// Does nothing without restore data. The handler is removed before it may be re-added, so it
    /// is subscribed to the login popup's fade-out at most once. While the login popup is active,
    /// it waits for that fade-out, and it skips if the restore popup is already showing. Otherwise
    /// it pauses the pond and shows a yes/no alert, where No unpauses the pond when allowed.
    /// </summary>
    private void TryShowRestoreAlert()
    {
        if (PopupRestoreGameClass.HasData())
        {
            PopupAccountLoginClass.OnFadeOutCompleteHandler -= TryShowRestoreAlert;

            if (GameController.Obj.GetPopup<PopupAccountLoginClass>().isActiveAndEnabled)
            {  // wait for login popup to disable before showing alerts etc
                PopupAccountLoginClass.OnFadeOutCompleteHandler += TryShowRestoreAlert;
            }
            else if (!GameController.Obj.GetPopup<PopupRestoreGameClass>().isActiveAndEnabled)
            { // don't show restore popup if already shown or the screen is not ready
                if (PondClass.Obj.isActiveAndEnabled && !PondClass.Paused)
                {  // usually if this message has arrived in a CommunicationsTick the pond will be unpaused and will show on screen, but may still block inputs so we pause it ASAP
                    PondClass.Paused = true;
                }

                AlertManager.ShowAlertYesNo(Loc.T("Would you like to restore your game?", "IDS_ASK_GAME_RESTORE"), Loc.T("Game Found", "IDS_ALERT_GAME_FOUND"), AlertClass.Type.ALERT_INFO, ShowRestoreGamePopup, UnPausePondIfActive);
            }
        }
    }

    private void UnPausePondIfActive()
    {
        if (PondClass.CanUnpausePond && PondClass.Obj.isActiveAndEnabled)
        {
            PondClass.Paused = false;
        }
    }

    //--------------------------------------------------
    // CommunicationTick Functions - keeps the server aware of what is happening in the game
    //--------------------------------------------------

    public void CommunicationsStartTicking(int millisecondsBetweenTicks)
    {
        // Converts milliseconds to the seconds FrameUpdate works in, so 90000 becomes 90, and
        // restarts the interval from now.
        _communicationsTickInterval = millisecondsBetweenTicks / 1000f;
        _communicationsTickLast = Time.time;
        _communicationsTickEnabled = true;
    }

    /// <summary>
    /// Acts only while ticking is enabled, so a repeated pause does not stop a session twice. The
    /// current pond fish's session is stopped if there is one; otherwise the latest session is
    /// closed.
    /// </summary>
    public void CommunicationsPauseTicking()
    {
        if (_communicationsTickEnabled)
        {
            _communicationsTickEnabled = false;
            if (_gameData.CurrentPondFish != null)
            {
                _gameData.CurrentPondFish.StopSession();
            }
            else
            {
                _gameData.CloseLatestSession();
            }
        }
    }

    /// <summary>
    /// Acts only while paused. A new session starts only when there is both a current pond fish and
    /// a pond; ticking is re-enabled either way.
    /// </summary>
    public void CommunicationsResumeTicking()
    {
        if (!_communicationsTickEnabled)
        {
            if (_gameData.CurrentPondFish != null && PondClass.Obj != null)
            {
                _gameData.CurrentPondFish.StartNewSession();
            }

            _communicationsTickEnabled = true;
        }
    }

    /// <summary>
    /// A throttled send. At most once per 10 seconds of Time.time it runs a tick and forces
    /// ServerPhp to flush its next message without waiting.
    /// </summary>
    public void CommunicationsTickCheck()
    {
        float currentRealtime = Time.time;
        const float CAN_SEND_TICK_INTERVAL_SECONDS = 10;

        if (currentRealtime >= _lastExitOrPauseTriggered + CAN_SEND_TICK_INTERVAL_SECONDS)
        {
            _lastExitOrPauseTriggered = currentRealtime;

            CommunicationsTickHandler();
            _serverPhp.ForceFlushNextMessage();
        }
    }

    /// <summary>
    /// Sends every queued pond session in one message and returns that message, or null when
    /// nothing was sent. Pausing first stops the running session before the queue is read, and
    /// resuming at the end starts a new one. It returns null at once when a pond exists but has no
    /// fish.
    /// </summary>
    public QueuedServerMessageClass CommunicationsTickHandler()
    {
        QueuedServerMessageClass result = null;

        if (PondClass.Obj != null && PondClass.Obj.Fish == null)
        {
            return null;
        }

        _communicationsTickLast = Time.time;
        CommunicationsPauseTicking();

        if (_gameData.SessionQueue != null && _gameData.SessionQueue.Count > 0)
        {
            List<PondSessionClass> batchedSessions = _gameData.SessionQueue;
            ServerInterfaceClass.DeliveryType sessionDeliveryType = ServerInterfaceClass.DeliveryType.Normal;

            foreach (PondSessionClass session in batchedSessions)
            {
                // Sessions must arrive in start order across ticks and must not end before they
                // start. A single bad session logs a silent error and cancels the send. Example:
                // if the last sent clientStart was 250, a queued session with 200 fails.
                if (session.clientStart < _lastClientStart ||
                    session.EndTimeInMilliseconds < session.StartTimeInMilliseconds)
                {
                    HandleError(
                        "[CommunicationsTickHandler] Session time error." +
                        "session.clientStart: " + session.clientStart +
                        ", _lastClientStart: " + _lastClientStart +
                        ", session.StartTimeInMilliseconds: " + session.StartTimeInMilliseconds +
                        ", _lastSessionEnd: " + session.LastSessionEnd +
                        ", session.EndTimeInMilliseconds: " + session.EndTimeInMilliseconds +
                        ", session.StartTimeInMilliseconds: " + session.StartTimeInMilliseconds,
                        false);
                    return null;
                }

                _lastClientStart = session.clientStart;

                // A single guaranteed session upgrades the whole batch to guaranteed delivery.
                if (sessionDeliveryType != ServerInterfaceClass.DeliveryType.Guaranteed && session.deliveryType == ServerInterfaceClass.DeliveryType.Guaranteed)
                {
                    sessionDeliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
                }
            }

            string batchedSessionsAsJson = PondSessionClass.toJSON(batchedSessions);

            // Sessions move to SentSessionQueue before sending and leave it only when the server
            // acknowledges their id, so unacknowledged sessions stay on record.
            _gameData.SentSessionQueue.AddRange(batchedSessions);
            _gameData.SessionQueue.Clear();

            bool unqueueable = false;
            if (ServerPhp.ServerVersion != eVersionLive)
            {
                Common.OutputAppendText("\n CommunicationsTick(): calling Php.CommunicationsTick().\n " + batchedSessionsAsJson, (uint)Common.DebugCategories.SERVERCOMMS);
            }
            result = _serverPhp.CommunicationsTick(batchedSessionsAsJson, sessionDeliveryType, unqueueable);
            result.ServerResponseForQueuedMessage += CommunicationsTick_CompleteHandler;
        }

        CommunicationsResumeTicking();
        return result;
    }

    /// <summary>
    /// Applies a tick reply in a fixed order: acknowledgements, clock drift, social ids, flags,
    /// inbox, partner, mate, egg, treasure, bought fish, gems, inbox claims, achievements and
    /// challenges. Any result other than ok is ignored. MATE and EGG must each carry exactly one
    /// entry; otherwise an exception leaves the later sections unprocessed.
    /// </summary>
    private void CommunicationsTick_CompleteHandler(object o, ServerResponseEventArgs e)
    {
        QueuedServerMessageClass msg = (QueuedServerMessageClass)o;

        URLVariables data = e.data;

        string result = data.getSingleValue("result");
        if (result == "ok")
        {
            string acknowledgedSessions = null;
            if (data.tryGetSingleValue("sessions", out acknowledgedSessions))
            {
                // Ids are separated by '~', and each one removes one matching session, searching
                // from the end. Example: "a1~b2" removes the sessions with ids a1 and b2; unknown
                // ids are skipped.
                string[] sessionIds = acknowledgedSessions.Split('~');

                foreach (string sessionId in sessionIds)
                {
                    for (int j = _gameData.SentSessionQueue.Count - 1; j >= 0; --j)
                    {
                        PondSessionClass thisSession = _gameData.SentSessionQueue[j];

                        if (sessionId == thisSession.SessionId)
                        {
                            if (ServerPhp.ServerVersion != eVersionLive)
                            {
                                Common.OutputAppendText("GameClass.as::CommunicationsTick_CompleteHandler: session " + sessionId + " acknowledged as received by server (session life cycle complete)",
                                    (uint)Common.DebugCategories.SERVERCOMMS);
                            }
                            _gameData.SentSessionQueue.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            int? t = data.getSingleIntValue("t", true);
            // A drift of more than 45 seconds rebases the realtime anchor so that ServerTimeNow
            // equals the server's 't'. Example: a start time of 1000000, realtime 500 and an
            // anchor of 12 give 1000488. With 't' at 1000600, the 112 second gap sets the anchor
            // to 1000500 minus 1000600, that is -100, so ServerTimeNow becomes 1000600.
            // The whole seconds are subtracted first, as a float holding a unix time is only exact
            // to 128 seconds.
            if (t.HasValue && Mathf.Abs(ServerTimeNow - t.Value) > 45)
            {
                _unityRealTimeAtStartup = Time.realtimeSinceStartup - (t.Value - _serverTimeAtGameStart);
            }

            string playerListUpdate = data.getSingleValue("SOCIAL_ID_UPDATE", true);
            if (playerListUpdate != null && playerListUpdate != string.Empty)
            {
                SetGameListAndShowRestoreGamePopup(playerListUpdate);
            }

            string flags = data.getSingleValue("flags", true);
            int flagsInt;
            if (flags != null && int.TryParse(flags, out flagsInt))
            {
                // Bit 4 of the server flags only ever sets FlagNewSupportMessages.
                // OnSupportButtonTriggered clears it.
                if ((flagsInt & 4) != 0)
                {
                    Obj.FlagNewSupportMessages = true;
                }
            }

            string inboxData = data.getSingleValue("inboxData", true);
            if (inboxData != null)
            {
                ProcessInboxData(inboxData);
            }

            // The value is "position|fid", and any case that leaves partnerApproved false queues a
            // SPURN for that fid, including a pond not yet created. EggSlotsFull tells the pond
            // and then always spurns. PossibleMissingSpurn is approved only if the current fish
            // has that fid and already has a partner. Any other position is refused while the
            // fish's portal is crafted at NumPortalsToAscend; otherwise, when the fid matches the
            // current fish, it goes to TryAddPartnerFish.
            string partnerData = data.getSingleValue("partner", true);
            if (partnerData != null)
            {
                string[] pieces = partnerData.Split('|');
                bool partnerApproved = false;
                if (pieces != null && pieces.Length >= 2)
                {
                    string position = pieces[0];
                    // int.Parse throws on a non-numeric fid, which abandons the rest of the reply.
                    int fid = int.Parse(pieces[1]);

                    if (position == "EggSlotsFull")
                    {
                        if (IsPondCreated)
                        {
                            _screenPond.DoNotAddPartnerFishBecauseEggSlotsAreFull();
                        }
                    }
                    else if (position == "PossibleMissingSpurn")
                    {
                        if (IsPondCreated)
                        {
                            if (Obj._screenPond.Fish && Obj._screenPond.Fish.Genetics.Fid == fid && Obj._screenPond.PartnerFish != null)
                            {
                                partnerApproved = true;
                            }
                            else
                            {
                                partnerApproved = false;
                            }
                        }
                    }
                    else
                    { // check we are not allowing mates before the mate fish is designated the mate fish
                        if (IsPondCreated && _screenPond.Fish != null)
                        {
                            GeneticsClass fishGenetics = _screenPond.Fish.Genetics;
                            if (fishGenetics.Gems.PortalCrafted && fishGenetics.Gems.PortalLevel == PondClass.Obj.NumPortalsToAscend)
                            {  // wait until the mate fish has turned into a partner
                                partnerApproved = false;
                            }
                            else if (fishGenetics.Fid == fid)
                            {
                                partnerApproved = _screenPond.TryAddPartnerFish(position, fid);
                            }
                        }
                    }

                    if (!partnerApproved)
                    {
                        SpurnPartnerFor(fid);
                    }
                }
            }

            List<string> mateActions = data.getValues("MATE");
            if (mateActions != null)
            {
                if (mateActions.Count == 1)
                {
                    ProcessMateAction(mateActions[0], _screenPond);
                }
                else if (mateActions.Count > 1)
                {
                    throw new Exception("GameClass::CommunicationsTick_CompleteHandler(): Error: We got more than one MATE action in the same tick.");
                }
                else
                {
                    throw new Exception("GameClass::CommunicationsTick_CompleteHandler(): empty object returned for MATE Action");
                }
            }

            List<string> eggHatchActions = data.getValues("EGG");
            if (eggHatchActions != null)
            {
                if (ServerPhp.ServerVersion != eVersionLive)
                {
                    Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler: Hatch:2:eggHatchActions=" + eggHatchActions, (uint)Common.DebugCategories.EGG);
                }
                if (eggHatchActions.Count == 1)
                {
                    if (ServerPhp.ServerVersion != eVersionLive)
                    {
                        Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler: Hatch:3:calling ProcessEggHatchAction", (uint)Common.DebugCategories.EGG);

                    }
                    ProcessEggHatchAction(eggHatchActions[0], _screenPond);
                }
                else
                {
                    Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler(): ERROR unknown Object type returned for EGG Action", (uint)Common.DebugCategories.ERROR);
                    throw new Exception("GameClass::CommunicationsTick_CompleteHandler(): unknown Object type returned for EGG Action");
                }
            }

            // A treasure offer is kept only when the treasure manager exists, nothing is unclaimed
            // and the current fish has no crafted portal. Otherwise the offer is dropped.
            string newTreasure = data.getSingleValue("treasure");
            if (newTreasure != null)
            {
                if (ServerPhp.ServerVersion != eVersionLive)
                {
                    Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler(): Server Offer new/current Treasure: " + newTreasure, (uint)Common.DebugCategories.TREASURE);
                }
                if (TreasureManagerClass.Obj != null)
                {
                    if (TreasureManagerClass.Obj.UnclaimedTreasure == null)
                    {
                        GemProgressDataClass gemProgress = PondClass.Obj.Fish.Genetics.Gems;
                        if (!gemProgress.PortalCrafted)
                        {  // is part of the solution here to only send treasure when mate fish is being reset?!
                            if (ServerPhp.ServerVersion != eVersionLive)
                            {
                                Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler(): Setting Unclaimed Treasure", (uint)Common.DebugCategories.TREASURE);
                            }
                            TreasureManagerClass.Obj.UnclaimedTreasure = newTreasure;
                        }
                    }
                }
            }

            // The value is "place|genetics", and only SLOTS is handled. A collection status of 3
            // or 4 also opens the rewards popup for the completed collection. Any BOUGHT_FISH
            // entry hides the waiting alert, even one with the wrong number of pieces.
            string boughtFish = data.getSingleValue("BOUGHT_FISH", true);
            if (boughtFish != null)
            {
                string[] pieces = boughtFish.Split('|');
                if (pieces != null && pieces.Length == 2)
                {
                    string place = pieces[0];
                    GeneticsClass newFishSvrGenetics = GeneticsClass.MakeFromString(pieces[1]);
                    if (place == "SLOTS")
                    {
                        int slotsAddResult = AddNewFishToSlots(newFishSvrGenetics);
                        if (slotsAddResult != 0)
                        {
                            DisplayFishCollectionEvent(slotsAddResult,
                                newFishSvrGenetics.SkinPatternIndex, newFishSvrGenetics.ColourSpotIndex, newFishSvrGenetics.ColourBaseIndex);

                            if (slotsAddResult == GameDataClass.COLLECTION_PATTERN_COMMON_COMPLETE ||
                                slotsAddResult == GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE)
                            {
                                PopupRewardsClass popupRewards = GameController.Obj.GetPopup<PopupRewardsClass>();
                                if (popupRewards != null)
                                {
                                    popupRewards.CreateAndSetFishCollectionCompleteContext(newFishSvrGenetics);
                                    popupRewards.Show();
                                }
                            }
                        }
                    }
                }

                AlertManager.HideWaitingForServerAlert();
            }

            // The value is "fid|serialised gems". An unknown fid is ignored, and the pond reloads
            // its gem data only when the updated fish is the current pond fish.
            string gems = data.getSingleValue("GEMS", true);
            if (gems != null)
            {
                string[] pieces = gems.Split('|');
                int fidOfFishWhoseGemsWereUpdated = int.Parse(pieces[0]);
                string serializedFishGenetics = pieces[1];
                GeneticsClass fish = GameData.GetFish(fidOfFishWhoseGemsWereUpdated);

                if (fish != null)
                {
                    fish.SVR_gems = serializedFishGenetics;

                    if (GameData.CurrentPondFish == fish)
                    {
                        PondClass.Obj.GemDataReinitialised();
                    }
                }
            }

            // The first piece selects the outcome. "failed" shows an error. "fish" expects
            // "fish|SLOTS|genetics" and adds the fish like a bought one. "pearls" and "essence"
            // add n to the matching currency and log the earn event, so "pearls|25" adds 25
            // pearls. The waiting alert is hidden whatever the type.
            string claimInboxItemResult = data.getSingleValue("CLAIM_INBOX_ITEM", true);
            if (claimInboxItemResult != null)
            {
                string[] pieces = claimInboxItemResult.Split('|');
                string resultType = pieces[0];
                if (resultType == "failed")
                {   // show an error message
                    AlertManager.ShowAlertOk(Loc.T("There was a problem processing the gift. Please try again later", "IDS_CLAIM_GIFT_FAILED"), null, AlertClass.Type.ALERT_ERROR);
                }
                else if (resultType == "fish")
                {
                    if (pieces[1] != "SLOTS")
                    {
                        // A fish gift going anywhere other than SLOTS is a non-silent error, which
                        // resets the game.
                        HandleError("We shouldn't have a gift coming from the inbox if there's no room in the SLOTS!", false);
                    }
                    else
                    {
                        string serverReportedGenetics = pieces[2];
                        GeneticsClass newFishSvrGenetics = new GeneticsClass();
                        newFishSvrGenetics.InitialiseFromString(serverReportedGenetics);

                        int slotsAddResult = AddNewFishToSlots(newFishSvrGenetics);
                        if (slotsAddResult != 0)
                        {
                            DisplayFishCollectionEvent(slotsAddResult,
                                newFishSvrGenetics.SkinPatternIndex, newFishSvrGenetics.ColourSpotIndex, newFishSvrGenetics.ColourBaseIndex);

                            if (slotsAddResult == GameDataClass.COLLECTION_PATTERN_COMMON_COMPLETE ||
                                slotsAddResult == GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE)
                            {
                                PopupRewardsClass popupRewards = GameController.Obj.GetPopup<PopupRewardsClass>();
                                if (popupRewards != null)
                                {
                                    popupRewards.CreateAndSetFishCollectionCompleteContext(newFishSvrGenetics);
                                    popupRewards.Show();
                                }
                            }
                        }
                    }
                }
                else if (resultType == "pearls")
                {
                    int pearls = int.Parse(pieces[1]);
                    _gameData.PremiumCurrency += pearls;
                    FirebaseAnalyticsClass.LogEarnInGameCurrency(EVENT_EARN_PEARLS, pearls);
                }
                else if (resultType == "essence")
                {
                    int essences = int.Parse(pieces[1]);
                    _gameData.EssenceCurrency += essences;
                    FirebaseAnalyticsClass.LogEarnInGameCurrency(EVENT_EARN_ESSENCES, essences);
                }

                AlertManager.HideWaitingForServerAlert();
            }

            // Newly unlocked achievements arrive as flags text that FlagsClass parses.
            string achievements = data.getSingleValue("achievements", true);
            if (achievements != null)
            {
                FlagsClass achFlags = new FlagsClass(achievements);
                GameData.AddNewlyUnlockedAchievements(achFlags);
            }

            string challenge = string.Empty;
            data.tryGetSingleValue("chal", out challenge);
            if (!string.IsNullOrEmpty(challenge))
            {
                string slitd = string.Empty;
                data.tryGetSingleValue("slitd", out slitd);
                // The challenge display also receives the creation time of the tick message, or 0
                // when there is no message.
                int tickCreationTime = msg == null ? 0 : msg.CreationTime;
                ChallengesDisplayGroup.UpdateDisplayFromServerData(challenge, slitd, tickCreationTime);
            }
        }
    }

    /// <summary>
    /// Returns 0 when GameData has no room, after a non-silent error that resets the game.
    /// Otherwise it returns the collection status from RegisterFishInCollection, which callers pass
    /// to DisplayFishCollectionEvent. The slot screen refreshes only when it is active and not
    /// mid-transition.
    /// </summary>
    public int AddNewFishToSlots(GeneticsClass inGenetics)
    {
        bool genFishAdded = _gameData.AddFishToSlots(inGenetics);
        
        if (!genFishAdded)
        {
            // This can happen if we receive a BOUGHT_FISH action from the server when there isn't enough room
            HandleError("the server thinks we have room for this fish in SLOTS but we don't!", false);
            return 0;
        }

        int collectionStatus = _gameData.RegisterFishInCollection(inGenetics);

        ScreenFishSlotsClass fishSlotsScreen = GameController.Obj.screenNavigator.activeScreen as ScreenFishSlotsClass;
        if (fishSlotsScreen != null && !GameController.Obj.screenNavigator.IsInTransition)
        {
            fishSlotsScreen.RefreshAfterNewFishAdded();
        }

        return collectionStatus;
    }

    /// <summary>
    /// Types 3 and 4 complete a collection, 4 being the rare one: the pattern reward is given and
    /// pattern*2, plus 1 when rare, is added once to CollectionsRecentlyCompleted. Example: pattern
    /// 5 rare gives reward patternRare05 and value 11, while common gives patternCommon05 and 10.
    /// Other non-zero types show a collection info panel when the panel controller exists; 0 shows
    /// nothing.
    /// </summary>
    public void DisplayFishCollectionEvent(int inCollectionEventType, int inPatternIndex, int inColourSpot, int inColourBase)
    {
        if (inCollectionEventType == GameDataClass.COLLECTION_PATTERN_COMMON_COMPLETE ||
            inCollectionEventType == GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE)
        {
            bool rare = inCollectionEventType == GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE;

            _gameData.GiveRewards("pattern" + (rare ? "Rare" : "Common") + Common.ZeroPad(inPatternIndex, 2));

            if (Obj.GameData.CollectionsRecentlyCompleted.IndexOf((inPatternIndex * 2) + (rare ? 1 : 0)) < 0)
            {
                Obj.GameData.CollectionsRecentlyCompleted.Add((inPatternIndex * 2) + (rare ? 1 : 0));
            }
        }
        else if (InfoPanelControllerClass.Obj && inCollectionEventType != GameDataClass.COLLECTION_NONE)
        {
            InfoPanelCollectionAlertClass infoPanel = PrefabInstantiator.Obj.MakeInfoPanel().AddComponent<InfoPanelCollectionAlertClass>();
            infoPanel.Initialise(inCollectionEventType, inPatternIndex, inColourSpot, inColourBase);
        }
    }

    //--------------------------------------------------
    /// <summary>
    /// Queues a SPURN action for the given fish, on its own session if it has one,
    /// otherwise on the current session.
    /// </summary>
    /// <param name="inTriggerFid"></param>
    public void SpurnPartnerFor(int inTriggerFid)
    {
        // The fid 0 analytics event fires only on the first spurn or mate, because the flag is
        // cleared right after it on every call.
        if (inTriggerFid == 0 && PondClass.Obj.Fid0NeverSpurnedOrMated)
        {
            Obj.AnalyticsTrackFTUE("fid0_spurn_or_mate", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);
        }

        PondClass.Obj.Fid0NeverSpurnedOrMated = false;
        GeneticsClass genetics = _gameData.GetFish(inTriggerFid);
        // A fish without its own session, or one not yet known to GameData, gets the SPURN on the
        // current session instead.
        if (genetics != null && genetics.Session != null)
        {
            genetics.Session.AddAction("SPURN|" + inTriggerFid);
        }
        else
        { // there are some cases where we'll need to SPURN for a fish that doesn't exist yet (the dragon fish)
            _gameData.CurrentSession.AddAction("SPURN|" + inTriggerFid);
        }
    }

    /// <summary>
    /// Expects at least five '|' pieces: egg count (which must be 1), partner fid, skin index, time
    /// string and gem string. A shorter value or a count other than 1 throws. The egg is offered to
    /// the pond first. If it cannot spawn, it goes to the egg list while that holds fewer than 8;
    /// otherwise it is dropped with a silent error, and both new-egg references are cleared.
    /// </summary>
    private void ProcessMateAction(string mateAction, PondClass PondScreen)
    {
        string[] pieces = mateAction.Split('|');
        if (pieces != null && pieces.Length >= 5)
        {
            int numberOfNewEggs = int.Parse(pieces[0]); // should always be 1
            int partnerFid = int.Parse(pieces[1]);

            if (numberOfNewEggs != 1)
            {
                throw new Exception("GameClass::ProcessMateAction(): Error: We got more than 1 egg in MATE action: " + mateAction);
            }

            int skindex = int.Parse(pieces[2]); // as an 8 value color pattern
            string timeStr = pieces[3];
            string sgem = pieces[4];

            EggDataClass egg = new EggDataClass(skindex, timeStr, sgem, partnerFid);
            GameData.NewEgg = egg;

            bool eggSpawned = false;
            if (PondScreen != null)
            {
                eggSpawned = PondScreen.SpawnEggs(egg);
            }

            if (!eggSpawned)
            {
                if (GameData.EggList.Count < 8)
                {
                    GameData.AddEggToList(GameData.NewEgg);
                }
                else
                {
                    HandleError("ProcessMateAction() no egg spawn, and egg won't fit in list!!", true);
                }

                GameData.NewEgg = null;
                PondClass.Obj.Egg = null;
            }
        }
        else
        {
            throw new Exception("GameClass::ProcessMateAction(): Error: We have a malformed MATE action: " + mateAction);
        }
    }

    /// <summary>
    /// Expects "x|genetics", and only the second piece is used. Empty or unreadable genetics is a
    /// non-silent error that resets the game. The new fish goes to the slots and its collection
    /// status is stored on the pond's egg. The egg hatches only when the pond is active and the egg
    /// is in HATCH_TO_FISH mode.
    /// </summary>
    private void ProcessEggHatchAction(string eggHatchAction, PondClass PondScreen)
    {
        string[] pieces = eggHatchAction.Split('|');
        Common.OutputAppendText("\n Game.as::ProcessEggHatchAction: Hatch:4:eggHatchActionPieces.length = " + pieces.Length, (uint)Common.DebugCategories.EGG);
        if (pieces != null && pieces.Length >= 2)
        {
            if (pieces[1] == string.Empty)
            {
                HandleError("ProcessEggHatchAction - Error - no fish data", false);
            }
            else
            {

                string serverReportedGenetics = pieces[1];
                GeneticsClass newFishSvrGenetics = GeneticsClass.MakeFromString(serverReportedGenetics);

                if (newFishSvrGenetics == null)
                {
                    HandleError("The server sent us data that resulted in null Genetics! Data=" + eggHatchAction, false);
                    return;
                }

                int slotsAddResult = AddNewFishToSlots(newFishSvrGenetics);
                if (slotsAddResult != 0 && PondClass.Obj.Egg != null)
                {
                    PondClass.Obj.Egg.EggCollectionEventType = slotsAddResult;
                }

                if (PondClass.Obj.gameObject.activeInHierarchy && PondClass.Obj.Egg != null && PondClass.Obj.Egg.Mode == EggClass.EggMode.HATCH_TO_FISH)
                {
                    PondClass.Obj.Egg.Hatch(newFishSvrGenetics);
                }
            }
        }
    }

    /// <summary>
    /// Builds gift inbox FROM Server.
    /// 
    /// NOTE:  
    /// NOT TO BE CONFUSED WITH sending a gift (SEND_GIFT_FISH)
    /// 
    /// </summary>
    public void ProcessInboxData(string inInboxData)
    {
        // Compares the lengths before and after parsing; the items from the old length onward are
        // the new ones. Example: with 2 items before and 4 after, items 2 and 3 are checked.
        // NewGift is false when nothing was added.
        InboxClass gi = _gameData.Inbox;
        int originalLength = gi.length;

        gi.FromString(inInboxData);

        _gameData.NewGift = gi.length > originalLength;

        // Show 'reminder' only if an incoming gift was sent by another player
        // gifts from the game itself (initial data) don't need a reminder
        for (int i = originalLength; i < gi.length; ++i)
        {
            InboxItemClass item = gi.ItemAt(i);
            // Only a gift with a non-empty sender other than the reserved value in the code
            // triggers the reminder, and there is at most one reminder per call.
            if (item.SenderUid != string.Empty && item.SenderUid != "NORRATRA")
            {
                InfoPanelControllerClass.InitialiseUniqueInfoPanel(typeof(InfoPanelNewGiftClass), InfoPanelControllerClass.DEFAULT_DISPLAY_SECONDS);
                break;
            }
        }

        // if inbox is open, update right now
        if (originalLength != gi.length)
        {
            ScreenInboxClass inboxScreen = GameController.Obj.screenNavigator.activeScreen as ScreenInboxClass;
            if (inboxScreen != null)
            {
                inboxScreen.UpdateInboxScreen();
            }
        }
    }

    //--------------------------------------------------
    // UTILITIES
    //--------------------------------------------------

    public static void TraceClick(string inInput)
    {
    }

    public static string GetInputTrace()
    {
        return string.Empty;
    }

    // --------------------------------------------------
    // 
    // ServerInterfaceClass
    // -------------------------------------------------- 
    public ServerInterfaceClass ServerPhp
    {
        get { return _serverPhp; }
    }

    public bool UsingLiveServer
    {
        get { return ServerPhp.ServerVersion == eVersionLive; }
    }

    /// <summary>
    /// Reports offline while the server interface does not exist yet.
    /// </summary>
    public bool ServerIsOffline
    {
        get { return ServerPhp != null ? ServerPhp.ServerIsOffline : true; }
    }

    /// <summary>
    /// Preference bits: 1 sound, 2 music, 4 new support messages, 8 app rated, 64 paying player.
    /// Each setter goes through GameData.SetFlag.
    /// </summary>
    public bool FlagSound
    {
        get { return ((_gameData.PreferenceFlags & 1) != 0); }
        set { _gameData.SetFlag(value, 1); }
    }

    public bool FlagMusic
    {
        get { return ((_gameData.PreferenceFlags & 2) != 0); }
        set { _gameData.SetFlag(value, 2); }
    }

    public bool FlagAppRated
    {
        get { return ((_gameData.PreferenceFlags & 8) != 0); }
        set { _gameData.SetFlag(value, 8); }
    }

    public bool FlagNewSupportMessages
    {
        get { return ((_gameData.PreferenceFlags & 4) != 0); }
        set { _gameData.SetFlag(value, 4); }
    }

    public bool FlagPayingPlayer
    {
        get { return ((_gameData.PreferenceFlags & 64) != 0); }
        set { _gameData.SetFlag(value, 64); }
    }

    public GameDataClass GameData
    {
        get { return _gameData; }
    }

    public JSONNode PondData
    {
        get { return _pondData; }
    }

    public JSONNode GemsData
    {
        get { return _gemsData; }
    }

    public JSONNode ItemData
    {
        get { return _itemData; }
    }

    public Dictionary<int, JSONNode> ZenPondDecorationData
    {
        get { return _itemDataDecorations; }
    }

    public JSONNode GameServicesData
    {
        get { return _gameServicesData; }
    }

    /// <summary>
    /// int.MaxValue when PondData lacks myPondUnlockEssence, so no amount of essence unlocks the
    /// pond.
    /// </summary>
    public int NumEssencesToUnlockMyPond
    {
        get
        {
            int numEssencesToUnlockMyPond = int.MaxValue;

            if (Obj.PondData.ContainsKey("myPondUnlockEssence"))
            {
                numEssencesToUnlockMyPond = Obj.PondData["myPondUnlockEssence"].AsInt;
            }

            return numEssencesToUnlockMyPond;
        }
    }

    /// <summary>
    /// -1 when ItemData has no FirstFreeDecorationId.
    /// </summary>
    public int FirstFreeDecoTid
    {
        get
        {
            int firstFreeDecoTid = -1;

            if (ItemData.ContainsKey("FirstFreeDecorationId"))
            {
                firstFreeDecoTid = ItemData["FirstFreeDecorationId"].AsInt;
            }

            return firstFreeDecoTid;
        }
    }

    private bool OwnsFirstFreeDeco
    {
        get
        {
            return Obj.GameData.DecorationsOwned != null && Obj.GameData.DecorationsOwned.ContainsKey(FirstFreeDecoTid);
        }
    }

    /// <summary>
    /// Accessible once the first free decoration is owned or essence reaches the threshold. Ready
    /// to unlock is the same essence test while the decoration is not yet owned. Example: threshold
    /// 500, essence 620 and the decoration not owned makes both true; after the decoration is
    /// owned, only accessible stays true.
    /// </summary>
    public bool IsZenPondAccessible
    {
        get { return OwnsFirstFreeDeco || !(Obj.GameData.EssenceCurrency < Obj.NumEssencesToUnlockMyPond); }
    }

    public bool IsZenPondReadyToUnlock
    {
        get { return !OwnsFirstFreeDeco && !(Obj.GameData.EssenceCurrency < Obj.NumEssencesToUnlockMyPond); }
    }

    public string[] SlotPriceList
    {
        get { return _slotPriceList; }
    }

    public void RegisterFeedsIveSent(string inPostId, string inShowFeedStoryId)
    {
        _serverPhp.RegisterFeedsIveSent(inPostId, inShowFeedStoryId);
    }

    public string RootURL
    {
        get { return ServerInterfaceClass.RootURL; }
    }

    /// <summary>
    /// Re-fetches only the start data. The step is rewound to 5 directly and the start-data flag is
    /// cleared, while the other files and scene flags stay set, so the load gate passes as soon as
    /// the new data is processed. With ClientLocation 5 only the flag is set and no refresh
    /// happens.
    /// </summary>
    public void RequestGameRefresh()
    {
        _gameRefreshed = true;
        if (DeviceDetailsClass.Obj.ClientLocation == 5)
        {  // we can't refresh the game in the apple store - it gurantees a crash!
        }
        else
        {
            AlertManager.ShowWaitingForServerAlert(Loc.T("Getting the latest data...", "IDS_WFS_GET_GAME_START_DATA"), null, 10f);
            _currentCStep = 5;
            _completedLoadGameStartData = false;
            GetGameStartData();
        }
    }

    public bool InternetReachable
    {
        get { return _internetReachable; }
    }

    /// <summary>
    /// Every assignment is forwarded to the server, even one that repeats the current value.
    /// </summary>
    public bool Permissions
    {
        get { return _permissions; }
        set
        {
            _permissions = value;
            _serverPhp.UpdateUserPermissions(value);
        }
    }

    /// <summary>
    /// Static, but it works on Obj. It pauses the pond, pauses ticking, clears the game data and
    /// empties the server message queue, ready for a refresh or a restore.
    /// </summary>
    public static void PrepareForGameReset()  // SWITCHING accounts etc.
    {
        if (PondClass.Obj != null)
        {
            PondClass.Paused = true;
        }

        Obj.CommunicationsPauseTicking();

        Obj._gameData.ClearAllData(false);
        Obj.ServerPhp.ResetServerMessageQueue();
    }

    public static void ServerResettingClient()
    {
        PrepareForGameReset();

        string bodyMsg = Loc.T("New data is available and your game is being updated. Press 'OK' to continue.", "IDS_SERVER_RESET_BODY");
        AlertManager.ShowAlertOk(bodyMsg, null, AlertClass.Type.ALERT_INFO, Obj.RequestGameRefresh);
    }


    /// <summary>
    /// Appends whether a refresh has happened, then returns if the game object is gone. Up to
    /// LIVE_MAX_ERROR_COUNT reports per game start go to the server, with the stack trace cut to
    /// 1000 characters. A non-silent error also resets the game and shows an alert whose OK button
    /// refreshes it. Every error is logged to analytics.
    /// </summary>
    public static void HandleError(string inMessage, bool inSilent = false)
    {
        inMessage = inMessage + ". Game Refreshed? " + _gameRefreshed;

        bool objectAlreadyDestroyed = Obj == null; // ignore errors after Obj has been destroyed (e.g. when closing the app).
        if (objectAlreadyDestroyed)
            return;

        if (Obj._serverPhp != null && _liveReportErrorCount < LIVE_MAX_ERROR_COUNT)
        {
            _liveReportErrorCount++;

            string stackTrace = StackTraceUtility.ExtractStackTrace();
            if (stackTrace.Length > 1000)
            {
                stackTrace = stackTrace.Substring(0, 1000);
            }
            
            Obj._serverPhp.ReportErrorRequest(Obj.GameData.PlayerProfile.Name, inMessage + stackTrace, string.Empty, inSilent);
        }

        if (!inSilent)
        {
            Common.OutputAppendText("\n " + inMessage, (uint)Common.DebugCategories.ERROR);

            PrepareForGameReset();
            string bodyMsg = Loc.T("We've encountered an error. We're going to fix it as soon as possible, but in the meantime, tap 'ok' to refresh your game and take you back to the last saved state.", "IDS_CRASH_BODY");
            UnityAction refreshingAction = Obj.RequestGameRefresh;
            AlertManager.ShowAlertOk(bodyMsg, null, AlertClass.Type.ALERT_ERROR, refreshingAction);
        }

        FirebaseAnalyticsClass.LogException(inMessage, inSilent);
    }

    // UNIX timestamp
    public int ServerTimeAtGameStart
    {
        get { return _serverTimeAtGameStart; }
    }

    // Seconds since the game start data arrived, corrected when a communication tick reports a time drift
    public float ElapsedTimeInSecondsSinceGameStart
    {
        get { return Time.realtimeSinceStartup - _unityRealTimeAtStartup; }
    }

    // UNIX timestamp
    public int ServerTimeNow
    {
        // Example: 't' of 1000000 received at realtime 12.0. At realtime 72.4 the elapsed 60.4
        // seconds round to 60, giving 1000060.
        get { return _serverTimeAtGameStart + Mathf.RoundToInt(ElapsedTimeInSecondsSinceGameStart); }
    }

    /// <summary>
    /// Only a real change runs the deactivate or activate handler, so repeated notifications of the
    /// same state do nothing.
    /// </summary>
    public bool Deactivated
    {
        get { return _deactivated; }
        set
        {
            if (_deactivated == value)
                return;

            _deactivated = value;

            if (value)
            {
                OnStageDeactivated();
            }
            else
            {
                OnStageActivated();
            }
        }
    }

    public int GetGameStartTime()
    {
        return _gameStartTime;
    }

    /// <summary>
    /// True once StartGame has run.
    /// </summary>
    public bool IsPondCreated
    {
        get { return Obj._screenPond != null; }
    }

    public void AnalyticsTrackFTUE(string inAction, float inValue = 0f)
    {
        FirebaseAnalyticsClass.LogCustomFTUE("ftue_" + inAction, inValue);
    }

    /// <summary>
    /// Read on demand, so it needs GameData and its player profile to exist.
    /// </summary>
    public static string BuildInfo
    {
        get
        {
            string devStatus = string.Empty;

            return "v: " + GameController.Version + ", " + DeviceDetailsClass.Obj.ContentScaleFactorAsString +
                devStatus + ", u: " + Obj.GameData.PlayerProfile.Uid + " ";
        }
    }

    /// <summary>
    /// Copies BuildInfo to the Android clipboard. The clipboard calls run inside runOnUiThread on
    /// the current Unity activity, and BuildInfo is read when that runnable executes.
    /// </summary>
    public static void OnBuildInfoLabelTriggered()
    {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

        activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            AndroidJavaObject clipboardManager = activity.Call<AndroidJavaObject>("getSystemService", new object[] { "clipboard" });
            AndroidJavaClass clipDataClass = new AndroidJavaClass("android.content.ClipData");
            AndroidJavaObject clipData = clipDataClass.CallStatic<AndroidJavaObject>("newPlainText", new object[] { "Zen Koi 2", BuildInfo });
            clipboardManager.Call("setPrimaryClip", new object[] { clipData });
        }));
    }

    /// <summary>
    /// Reads InterstitialTimeIntervals from ItemData on first use and returns false while the key
    /// is absent. The current interval is the minimum number of seconds since the last shown ad,
    /// and the index is clamped to the last entry. Example: with intervals [60, 120, 300] and no ad
    /// shown yet, it becomes true once more than 60 seconds have passed since construction.
    /// </summary>
    public bool TimeToShowInterstitial()
    {
        if (_interstitialTimeIntervals == null)
        {
            if (ItemData.ContainsKey("InterstitialTimeIntervals"))
            {
                _interstitialTimeIntervals = ItemData["InterstitialTimeIntervals"].AsArray;
            }
            else
            {
                return false;
            }
        }

        int timeInSeconds = (Common.getTimer() - _gameStartTime) / 1000;
        if (_currentInterstitialIntervalIndex > _interstitialTimeIntervals.Count - 1)
        {
            if (_currentInterstitialIntervalIndex != _interstitialTimeIntervals.Count - 1)
            { // we can increment above the interval count in some situations (if the game restarts and the dictionary is recreated with new values from the server)
                _currentInterstitialIntervalIndex = _interstitialTimeIntervals.Count - 1;
            }
        }


        int mininumTimeBeforeInterstitial = _interstitialTimeIntervals[_currentInterstitialIntervalIndex].AsInt;


        if (timeInSeconds > _timeInSecondsLastInterstitialShown + mininumTimeBeforeInterstitial)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Records a showing only if the current interval has really passed, then moves to the next
    /// interval, staying on the last one. Example: an ad shown at 75 s with intervals [60, 120,
    /// 300] sets the last-shown time to 75 and the index to 1, so the next ad is due after 195 s.
    /// </summary>
    public void TryIncrementInterstitialIntervalIndex()
    {
        if (_interstitialTimeIntervals != null)
        {
            int timeInSeconds = (Common.getTimer() - _gameStartTime) / 1000;
            if (timeInSeconds > _timeInSecondsLastInterstitialShown + _interstitialTimeIntervals[_currentInterstitialIntervalIndex].AsInt)
            {
                _timeInSecondsLastInterstitialShown = timeInSeconds;
                if (_currentInterstitialIntervalIndex < _interstitialTimeIntervals.Count - 1)
                {
                    _currentInterstitialIntervalIndex++;
                }
            }
        }
    }

    /// <summary>
    /// The notification title, set in UpdateEggReadyNotifications before any notification is built.
    /// </summary>
    private string _labelOrTitle = string.Empty; 

    /// <summary>
    /// Request code for the next scheduled notification, reset to 1 on each update.
    /// </summary>
    private int _notificationCount = 1;



    public void UpdateLocalNotifications()
    {
        UpdateEggReadyNotifications();
    }

    /// <summary>
    /// Rebuilds the egg notifications from scratch: it cancels them all, then schedules new ones
    /// from the eggs' remaining seconds. One waiting egg gets an all-ready notice. Several eggs get
    /// an about-to-hatch notice at the soonest time and an all-ready notice at the latest. If eggs
    /// exist but none has time left, a single 85800 second reminder is set. Example: eggs with 600
    /// and 3600 seconds left produce notices at 600 and 3600.
    /// </summary>
    private void UpdateEggReadyNotifications()
    {
        if (GameData != null && GameData.EggList != null)
        {
            // Used for all notify periods -> could be placed in a function the constructs the proper format.
            _labelOrTitle = Loc.T("Zen Koi 2", "IDS_LOCALNOTIFICATION_TITLE");

            // Clear previously set alerts
            EtceteraAndroid.cancelAllNotifications();
            // Probably slightly silly, but dont wanna mess with the ordering within canceldAllNotifications to be sure nothing is still scheduled
            EtceteraAndroid.cancelNotification(1);
            EtceteraAndroid.cancelNotification(2);
            EtceteraAndroid.cancelNotification(3);

            List<int> timesForAllEggsReady = new List<int>();
            if (GameData.EggList != null)
            {
                for (int i = GameData.EggList.Count - 1; i >= 0; --i)
                {
                    EggDataClass egg = GameData.EggList[i];
                    int eggTimeRemaining = (egg != null) ? egg.ClientSecondsRemainingUntilHatch : -1;
                    // Eggs with no time left, and null entries, are left out.
                    if (eggTimeRemaining > 0)
                    {
                        timesForAllEggsReady.Add(eggTimeRemaining);
                    }
                }
            }

            _notificationCount = 1;
            if (timesForAllEggsReady.Count == 1)
            {
                AddLocalEggReadyNotification(timesForAllEggsReady[0], true);
            }
            else if (timesForAllEggsReady.Count > 1)
            {
                timesForAllEggsReady.Sort();

                AddLocalEggReadyNotification(timesForAllEggsReady[0], false);
                AddLocalEggReadyNotification(timesForAllEggsReady[timesForAllEggsReady.Count - 1], true);
            }
            else if (GameData.EggList != null && GameData.EggList.Count > 0)
            {  // player has 1-8 eggs, but they're all broken, so we will set a 24 hour reminder
                AddLocalEggReadyNotification(85800, true);
            }
        }
    }

    /// <summary>
    /// Each call takes the next request code and cancels the previous one. In one update, the first
    /// notice has code 1 and names 0 as the one it cancels, and the second has code 2 and names 1.
    /// </summary>
    public void AddLocalEggReadyNotification(int inTime, bool isAllEggsReady, bool inSound = true, bool inVibrate = true)
    {
        AndroidNotificationConfiguration config = new AndroidNotificationConfiguration(0, string.Empty, string.Empty, string.Empty);
        config.title = _labelOrTitle;
        if (isAllEggsReady)
        {
            config.subtitle = Loc.T("All your eggs are ready to hatch!", "IDS_LOCALNOTIFICATION_EGG_READY");
        }
        else
        {
            config.subtitle = Loc.T("Your Koi egg is about to hatch!", "IDS_LOCALNOTIFICATION_EGG_READY");
        }
        config.largeIcon = "app_icon";
        config.smallIcon = "icon_notify_small";
        config.requestCode = _notificationCount;
        config.cancelsNotificationId = _notificationCount - 1;
        config.sound = inSound;
        config.vibrate = inVibrate;
        config.secondsFromNow = inTime;
        EtceteraAndroid.scheduleNotification(config);

        _notificationCount++;
    }

}
