#if UNITY_MOBILE || UNITY_EDITOR
using System.Collections.Generic;

using System.Globalization;
using SimpleJSON;
using lib.utils;

public class GameDataClass {
    public const int COLLECTION_NONE = 0;
    public const int COLLECTION_FIRST_FOR_PATTERN_COMMON = 1;
    public const int COLLECTION_FIRST_FOR_PATTERN_RARE = 2;
    public const int COLLECTION_PATTERN_COMMON_COMPLETE = 3;
    public const int COLLECTION_PATTERN_RARE_COMPLETE = 4;
    public const int COLLECTION_FIRST_HATCH_INTO_COLLECTION = 5;
    private const int STARTING_SLOT_COUNT = 2;

    public const string LEADERBOARD_DRAGON_POINTS = "dragonPoints";

    public event FriendDataEvent EVENT_FRIEND_DATA_UPDATED;
    public event FriendDataEvent EVENT_FRIEND_DATA_REMOVED;
    public event FriendDataEvent EVENT_FRIEND_NOT_PLAYER;
    public event System.EventHandler EVENT_EGG_READY;
    public event System.EventHandler EVENT_PREMIUM_CURRENCY_UPDATE;
    public event System.EventHandler EVENT_ESSENCE_CURRENCY_UPDATE;
    public event System.EventHandler EVENT_AWAKENS_UPDATE;
    public event System.EventHandler EVENT_DRAGON_POINTS_UPDATE;

    private uint[] _fishCollection; //index of 32-bit mask represents pattern index, coloured bits represent colours
    private uint[] _dragonCollection; //index of 32-bit mask represents pattern index, coloured bits represent colours
    private GeneticsClass _currentFish;
    private List<EggDataClass> _eggList;
    private List<GeneticsClass> _fishList;
    private InboxClass _inbox;
    private EggDataClass _newEgg;
    private bool _newGift = false;
    private int _dragonPointsForGetterSetterOnly;
    private int _premiumCurrencyForGetterSetterOnly;
    private int _essenceCurrencyForGetterSetterOnly;
    private int _awakensForGetterSetterOnly;
    private int _ascends;
    private int _NumberOfDaysWithAtLeastOneLogin;
    private Dictionary<int, int> _decorationsOwned;
    private List<ZenPondDecorationDataClass> _zenPondDecorationPlacements;
    private Dictionary<int, int> _decorationsPlaced;
    public const uint MAX_SLOTS = 25;
    public const uint MAX_PATTERNS = 200;
    public const uint MAX_BASE_COLOURS = 6;
    public const uint MAX_SPOT_COLOURS = 10;
    private int _fishSlotCount = STARTING_SLOT_COUNT;

    private List<PondSessionClass> _sessionQueue;
    private List<PondSessionClass> _sentSessionQueue;
    private int _boostAgility;
    private int _boostSpeed;
    private UserProfileClass _playerProfile;
    private readonly List<UserProfileClass> _friendsProfiles;
    //Achievements stuff
    private int _flags;
    private FlagsClass _achievements = new FlagsClass();
    private FlagsClass _achievementsRecentlyUnlocked = new FlagsClass();
    private URLVariables _pendingData;
    private System.Collections.IEnumerator _nextEggReadyTimer;
    private int _nextEggIdToBeReady = -1;
    private int _lastClientStart;
    private int _lastAskPlayerRateUsTime;
    private int _userCreatedTime;
    private bool _specialOffersSeen;
    private bool _specialOffersExist;
    private int _todaysRewardedAdViewCount = 999; //movement to premium game currency used to have a 10 limit. Now we start from a big number, and the server being the authority brings it down to the real count.
    public List<int> CollectionsRecentlyCompleted = new List<int>();
    public List<int> DragonCollectionsRecentlyCompleted = new List<int>();
    public List<int> CollectorsPatternIndexRecentlyUnlocked = new List<int>();
    private bool _wantToWatchAnotherVideoAd = true; //if this variable becomes false, the user has watched a rewarded ad and this level of ads is disabled
    private string _facebookUid;
    private string _gameServicesUid;
    private string[] _dailyRewardDataArray;
    public uint PreAscensionMask;

    public GameDataClass() {
        _playerProfile = new UserProfileClass();
        _friendsProfiles = new List<UserProfileClass>();
        _inbox = new InboxClass();
        _decorationsOwned = new Dictionary<int, int>();
        _zenPondDecorationPlacements = new List<ZenPondDecorationDataClass>();
        _decorationsPlaced = new Dictionary<int, int>();
    }

    public void Load(URLVariables inData) {
        _fishCollection = new uint[MAX_PATTERNS];
        _dragonCollection = new uint[MAX_PATTERNS];
        for (int i = (int)MAX_PATTERNS; --i >= 0;) {
            _fishCollection[i] = 0;
            _dragonCollection[i] = 0;
        }
        if (!inData.tryGetSingleIntValue("flags", out _flags)) {
            _flags = 3;
        }
        if (!inData.tryGetSingleIntValue("dp", val => DragonPoints = val)) {
            throw new System.Exception("GameDataClass.Load(dp), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("pc", val => PremiumCurrency = val)) {
            throw new System.Exception("GameDataClass.Load(pc), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("ec", val => EssenceCurrency = val)) {
            throw new System.Exception("GameDataClass.Load(ec), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("aw", val => Awakens = val)) {
            throw new System.Exception("GameDataClass.Load(aw), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("asc", out _ascends)) {
            throw new System.Exception("GameDataClass.Load(asc), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("travc", out _todaysRewardedAdViewCount)) {
            throw new System.Exception("GameDataClass.Load(travc), " + inData.ToString());
        }
        if (!inData.tryGetSingleIntValue("fishSlots", out _fishSlotCount)) {
            throw new System.Exception("GameDataClass.Load(fishSlots), " + inData.ToString());
        }
        string strCollection;
        if (inData.tryGetSingleValue("collection", out strCollection)) {
            JSONNode jsonData = JSON.Parse(strCollection);
            foreach (JSONNode item in jsonData.Children) {
                string[] itemData = item.Value.Split('~');
                int id = int.Parse(itemData[0]);
                uint collectionMask = uint.Parse(itemData[1], NumberStyles.HexNumber);
                _fishCollection[id] = collectionMask;
            }
        }
        string strDragonCollection;
        if (inData.tryGetSingleValue("dragons", out strDragonCollection)) {
            JSONNode jsonData = JSON.Parse(strDragonCollection);
            foreach (JSONNode item in jsonData.Children) {
                string[] itemData = item.Value.Split('~');
                int id = int.Parse(itemData[0]);
                uint collectionMask = uint.Parse(itemData[1], NumberStyles.HexNumber);
                _dragonCollection[id] = collectionMask;
            }
        }
        _eggList = new List<EggDataClass>();
        string strEggList;
        if (inData.tryGetSingleValue("eggs", out strEggList)) {
            JSONNode jsonData = JSON.Parse(strEggList);
            foreach (JSONClass item in jsonData.Children) {
                EggDataClass egg = new EggDataClass(item["egid"].AsInt, item["triggerFishData"].Value, item["partnerData"].Value, item["created"].AsInt);
                _eggList.Add(egg);
            }
        }
        _fishList = null;
        string strFishList;
        if (inData.tryGetSingleValue("fishList", out strFishList)) {
            JSONNode jsonData = JSON.Parse(strFishList);
            List<JSONClass> fishArray = new List<JSONClass>();
            foreach (JSONNode item in jsonData.Children) {
                fishArray.Add(item.AsObject);
            }
            _fishList = new List<GeneticsClass>();
            GeneticsClass mostRecentlyUpdatedFish = null;
            uint mostRecentlyUpdatedFishUpdateTime = 0;
            foreach (JSONClass fishClass in fishArray) {
                GeneticsClass fish = null;
                if (fishClass != null) {
                    fish = new GeneticsClass(fishClass);
                    if (fish.LastUpdate > mostRecentlyUpdatedFishUpdateTime) {
                        mostRecentlyUpdatedFish = fish;
                        mostRecentlyUpdatedFishUpdateTime = fish.LastUpdate;
                    }
                    _fishList.Add(fish);
                    if (_fishList.Count >= _fishSlotCount) {
                        break;
                    }
                }
            }
            int currentFishId;
            if (inData.tryGetSingleIntValue("currentFishID", out currentFishId)) {
                GeneticsClass onServerFishInHand = GetFish(currentFishId);
                if (onServerFishInHand != null) {
                    mostRecentlyUpdatedFish = onServerFishInHand;
                }
            }
            _currentFish = mostRecentlyUpdatedFish;
        }

        string strInbox;
        if (inData.tryGetSingleValue("inboxData", out strInbox)) {
            int numItems = _inbox.length;
            _inbox.FromString(strInbox);
            if (_inbox.length > numItems) {
                NewGift = true;
            }
        }
        if (!inData.tryGetSingleValue("FacebookUid", out _facebookUid)) {
            _facebookUid = null;
        }
        if (_facebookUid != null) {
            if (_facebookUid.Equals("null", System.StringComparison.OrdinalIgnoreCase) || _facebookUid == string.Empty) {
                _facebookUid = null;
            }
        }
        if (!inData.tryGetSingleValue("GooglePlayUid", out _gameServicesUid)) {
            _gameServicesUid = null;
        }
        if (_gameServicesUid != null) {
            if (_gameServicesUid.Equals("null", System.StringComparison.OrdinalIgnoreCase) || _gameServicesUid == string.Empty) {
                _gameServicesUid = null;
            }
        }
        _friendsProfiles.Clear();
        string friendsProfiles;
        if (inData.tryGetSingleValue("friendsProfiles", out friendsProfiles)) {
            JSONArray friendsProfilesArray = JSON.Parse(friendsProfiles).AsArray;
            foreach (JSONClass friendsProfileData in friendsProfilesArray) {
                UserProfileClass data = new UserProfileClass();
                data.PlatformId = friendsProfileData["PlatformId"].Value;
                data.Uid = friendsProfileData["Uid"].Value;
                _friendsProfiles.Add(data);
                if (FacebookClass.Obj.Connected && !string.IsNullOrEmpty(data.Uid) && !string.IsNullOrEmpty(data.PlatformId)) {
                    SaveFriendData(data.Uid, data.PlatformId);
                }
            }
        }
        string achievementHex;
        if (!inData.tryGetSingleValue("achievements", out achievementHex)) {
            achievementHex = string.Empty;
        }
        _achievements = new FlagsClass(achievementHex);
        if (!inData.tryGetSingleIntValue("lastAskPlayerRateUsTime", out _lastAskPlayerRateUsTime)) {
            _lastAskPlayerRateUsTime = 0;
        }

        if (!inData.tryGetSingleIntValue("created", out _userCreatedTime)) {
            _userCreatedTime = 0;
        }

        if (!inData.tryGetSingleIntValue("boostA", out _boostAgility)) {
            _boostAgility = 0;
        }
        if (!inData.tryGetSingleIntValue("boostS", out _boostSpeed)) {
            _boostSpeed = 0;
        }

        ResetAchievementsRecentlyUnlocked();

        string strLogin;
        if (!inData.tryGetSingleValue("login", out strLogin)) {
            _dailyRewardDataArray = null;
        }
        if (string.IsNullOrEmpty(strLogin)) {
            _dailyRewardDataArray = null;
            _NumberOfDaysWithAtLeastOneLogin = 0;
        }
        else {
            _dailyRewardDataArray = strLogin.Split('^');
            string hasNewDailyRewards = _dailyRewardDataArray[1];
            if (hasNewDailyRewards == "1") {
                _NumberOfDaysWithAtLeastOneLogin = int.Parse(_dailyRewardDataArray[2]);
            }
        }

        string specialEventType;
        if (inData.tryGetSingleValue("event", out specialEventType)) {
            if(!string.IsNullOrEmpty(specialEventType)) {
                SpecialEventManager.SetEvent(specialEventType);
            }
        }
        
        string decorations;
        if(!inData.tryGetSingleValue("decoOwned", out decorations)) {
            decorations = string.Empty;
        }
        string[] arrayDecos = decorations.Split('|');
        // A reload replaces the counts of the last load.
        _decorationsOwned.Clear();
        foreach(var item in arrayDecos) {
            if(item.Length > 0) {
                string[] bits = item.Split('*');
                _decorationsOwned.Add(int.Parse(bits[0]), int.Parse(bits[1]));
            }
        }

        int zenPondVersion;
        if(!inData.tryGetSingleIntValue("zenPondVersion", out zenPondVersion)) {
            zenPondVersion = 0;
        }
        string zenPondData;
        if (!inData.tryGetSingleValue("zenPondData", out zenPondData)) {
            zenPondData = string.Empty;
        }
        _zenPondDecorationPlacements = ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(zenPondVersion, zenPondData);
        _decorationsPlaced.Clear();
        foreach(var deco in _zenPondDecorationPlacements) {
            int tid = deco.tid;
            int numTIDs = 0;
            if(_decorationsPlaced.TryGetValue(tid, out numTIDs)) {
                _decorationsPlaced[tid] = numTIDs + 1;
            }
            else {
                _decorationsPlaced.Add(tid, 1);
            }
        }

        string challengesDataHex = string.Empty;
        inData.tryGetSingleValue("chal", out challengesDataHex);
        string skipLevelsInTODData = string.Empty;
        inData.tryGetSingleValue("slitd", out skipLevelsInTODData);
        ChallengesDisplayGroup.UpdateDisplayFromServerData(challengesDataHex, skipLevelsInTODData);

        string oldChallengesProgressAppendedHex;
        if (inData.tryGetSingleValue("oldchal", out oldChallengesProgressAppendedHex) && !string.IsNullOrEmpty(oldChallengesProgressAppendedHex)) {
            ChallengesDisplayGroup.ReportOldChallengeProgress(oldChallengesProgressAppendedHex);
        }

        _sessionQueue = new List<PondSessionClass>();
        _sentSessionQueue = new List<PondSessionClass>();
        UpdateNextEggReadyTimer();
    }

    public void UpdateFriendsFromSocialData() {
        foreach (UserProfileClass item in _friendsProfiles) {
            SaveFriendData(item.Uid, item.PlatformId);
        }
    }

    public bool DataLoaded { get { return _fishList != null; } }

    /// <summary>
    /// Clears all data, such as when logging in
    /// </summary>
    /// <param name="inIncludingUserProfileAndFriendsList">Including user profile and friends list - some items should stay even after logging out</param>
    public void ClearAllData(bool inIncludingUserProfileAndFriendsList = false) {
        GameController.Obj.GetScreen<ScreenFishDetailsClass>().SetContext(null);
        GameController.Obj.GetPopup<PopupRewardsClass>().SetContext(null);
        GameController.Obj.GetScreen<ScreenCollectionColoursClass>().SetContext(null);
        GameController.Obj.GetScreen<ScreenDragonsColoursClass>().SetContext(null, 0);
        GameController.Obj.GetScreen<ScreenGiftingKoiClass>().SetContext(null);
        GameController.Obj.GetScreen<ScreenShopRandomKoiClass>().SetContext(null);
        GameController.Obj.GetScreen<ScreenZenPondClass>().ResetPond();
        GameController.Obj.GetScreen<ScreenEggDetailsClass>().SetContext(null);
        DragonPoints = 0;
        PremiumCurrency = 0;
        EssenceCurrency = 0;
        Awakens = 0;
        _fishSlotCount = STARTING_SLOT_COUNT;
        _fishCollection = null;
        _dragonCollection = null;
        _currentFish = null;
        _eggList = null;
        _fishList = null;
        _newEgg = null;
        _sessionQueue = null;
        _sentSessionQueue = null;
        _flags = 0;
        if (_achievements == null) {
            _achievements = new FlagsClass();
        }
        _achievements.Reset();
        _pendingData = null;
        _inbox.RemoveAllItems();
        _decorationsOwned.Clear();
        _decorationsPlaced.Clear();

        if (inIncludingUserProfileAndFriendsList) {
            if (_playerProfile != null) {
                _playerProfile.Clear();
            }
            else {
                _playerProfile = new UserProfileClass();
            }
            _friendsProfiles.Clear();
        }
    }

    public GeneticsClass CurrentPondFish { get { return _currentFish; } set { _currentFish = value; } }
    public int DragonPoints {
        get { return _dragonPointsForGetterSetterOnly; }
        set {
            if (_dragonPointsForGetterSetterOnly != value) {
                _dragonPointsForGetterSetterOnly = value;
                if (EVENT_DRAGON_POINTS_UPDATE != null) {
                    EVENT_DRAGON_POINTS_UPDATE(this, System.EventArgs.Empty);
                }
                UpdateLeaderboardScore(LEADERBOARD_DRAGON_POINTS, value);
            }
        }
    }
    public int PremiumCurrency {
        get { return _premiumCurrencyForGetterSetterOnly; }
        set {
            if (_premiumCurrencyForGetterSetterOnly != value) {
                _premiumCurrencyForGetterSetterOnly = value;
                if (EVENT_PREMIUM_CURRENCY_UPDATE != null) {
                    EVENT_PREMIUM_CURRENCY_UPDATE(this, System.EventArgs.Empty);
                }
            }
        }
    }
    public int EssenceCurrency {
        get { return _essenceCurrencyForGetterSetterOnly; }
        set {
            if (_essenceCurrencyForGetterSetterOnly != value) {
                _essenceCurrencyForGetterSetterOnly = value;
                if (EVENT_ESSENCE_CURRENCY_UPDATE != null) {
                    EVENT_ESSENCE_CURRENCY_UPDATE(this, System.EventArgs.Empty);
                }
            }
        }
    }
    public int Awakens {
        get { return _awakensForGetterSetterOnly; }
        set {
            if (_awakensForGetterSetterOnly != value) {
                _awakensForGetterSetterOnly = value;
                if (EVENT_AWAKENS_UPDATE != null) {
                    EVENT_AWAKENS_UPDATE(this, System.EventArgs.Empty);
                }
            }
        }
    }
    public int NumAscensions { get { return _ascends; } }
    public int TodaysRewardedAdViewCount { get { return _todaysRewardedAdViewCount; } set { _todaysRewardedAdViewCount = value; } }
    public int NumberOfDaysWithAtLeastOneLogin { get { return _NumberOfDaysWithAtLeastOneLogin; } }
    public void IncrementNumAscensionsByOne() { _ascends++; }
    public Dictionary<int, int> DecorationsOwned { get { return _decorationsOwned; } }
    public Dictionary<int, int> DecorationsPlaced { get { return _decorationsPlaced; } }
    public List<ZenPondDecorationDataClass> ZenPondDecorationPlacements { get { return _zenPondDecorationPlacements; } }
    public bool HasMoreDecorationOfType(int inTid) {
        if (_decorationsOwned.ContainsKey(inTid)) {
            int placed = _decorationsPlaced.ContainsKey(inTid) ? _decorationsPlaced[inTid] : 0;
            return _decorationsOwned[inTid] - placed > 0;
        }
        return false;
    }
    public void IncrementDecorationOwned(int inTid) {
        int numOwned = 0;
        if (_decorationsOwned.TryGetValue(inTid, out numOwned)) {
            _decorationsOwned[inTid] = numOwned + 1;
        }
        else {
            _decorationsOwned.Add(inTid, 1);
        }
    }
    public void PlaceDecoration(ZenPondDecorationDataClass deco) {
        _zenPondDecorationPlacements.Add(deco);

        int numPlaced = 0;
        if (_decorationsPlaced.TryGetValue(deco.tid, out numPlaced)) {
            _decorationsPlaced[deco.tid] = numPlaced + 1;
        }
        else {
            _decorationsPlaced.Add(deco.tid, 1);
        }
    }
    public void RemoveDecoration(ZenPondDecorationDataClass deco) {
        _zenPondDecorationPlacements.Remove(deco);

        int numPlaced = 0;
        if (_decorationsPlaced.TryGetValue(deco.tid, out numPlaced)) {
            _decorationsPlaced[deco.tid] = numPlaced - 1;
        }
        else {
            //this happens sometimes as some decorations are placed and removed during ZenPond intro
        }
    }
    public int FishSlotCount {
        get { return _fishSlotCount; }
        set { _fishSlotCount = value; }
    }
    public uint[] FishCollection { get { return _fishCollection; } }
    public uint[] DragonCollection { get { return _dragonCollection; } }
    public bool HasKoiPatternBeenAscendedToDragonBefore(int SkinPatternIndex, int ColourBaseIndex, int ColourSpotIndex) {
        uint collectionMask = DragonCollection[SkinPatternIndex];
        int bitIndex = ColourBaseIndex * GeneticsClass.NUMBER_SPOT_COLOR + ColourSpotIndex;
        return (collectionMask & (1 << bitIndex)) != 0;
    }

    public int BoostAgility { get { return _boostAgility; } set { _boostAgility = value; } }
    public int BoostSpeed { get { return _boostSpeed; } set { _boostSpeed = value; } }
    public int RegisterFishInCollection(GeneticsClass inGenetics) {
        int collectionStatusBeforeRegistering = 0;
        if (_fishCollection != null) {
            bool isRare = (inGenetics.ColourSpotIndex >= 4);
            int patternIndex = inGenetics.SkinPatternIndex;
            uint fishCollection = (_fishCollection != null && _fishCollection.Length > patternIndex) ? _fishCollection[patternIndex] : 0;
            bool wasEmptyCollection = HaveEmptyCollection(patternIndex, isRare, _fishCollection);
            int numKoiCaughtBeforeRegistering = Common.NumberOfSetBits(fishCollection);
            int bitIndex = inGenetics.ColourBaseIndex * GeneticsClass.NUMBER_SPOT_COLOR + inGenetics.ColourSpotIndex;
            if (WillCompleteCollectionWithFish(inGenetics)) {
                collectionStatusBeforeRegistering = isRare ? COLLECTION_PATTERN_RARE_COMPLETE : COLLECTION_PATTERN_COMMON_COMPLETE;
            }
            _fishCollection[patternIndex] = fishCollection | ((uint)(1 << bitIndex));
            bool isEmptyCollection = HaveEmptyCollection(patternIndex, isRare, _fishCollection);
            if (wasEmptyCollection && !isEmptyCollection) {
                collectionStatusBeforeRegistering = isRare ? COLLECTION_FIRST_FOR_PATTERN_RARE : COLLECTION_FIRST_FOR_PATTERN_COMMON;
            }
            if (patternIndex == 0 && !isRare && Common.NumberOfSetBits(_fishCollection[patternIndex]) == 2 && numKoiCaughtBeforeRegistering == 1) {
                GameClass.Obj.AnalyticsTrackFTUE("fid0_first_hatch", GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
                collectionStatusBeforeRegistering = COLLECTION_FIRST_HATCH_INTO_COLLECTION;
            }
        }
        return collectionStatusBeforeRegistering;
    }
    public void RegisterDragonInCollection(GeneticsClass inGenetics) {
        if (_dragonCollection != null) {
            bool isRare = (inGenetics.ColourSpotIndex >= 4);
            int patternIndex = inGenetics.SkinPatternIndex;
            bool wasComplete = HaveCompletedCollection(patternIndex, isRare, _dragonCollection);
            uint collection = (_dragonCollection != null && _dragonCollection.Length > patternIndex) ? _dragonCollection[patternIndex] : 0;
            int bitIndex = inGenetics.ColourBaseIndex * GeneticsClass.NUMBER_SPOT_COLOR + inGenetics.ColourSpotIndex;
            _dragonCollection[patternIndex] = collection | ((uint)(1 << bitIndex));
            bool nowComplete = HaveCompletedCollection(patternIndex, isRare, _dragonCollection);
            if (nowComplete && !wasComplete) {
                GiveRewards("dragon" + (isRare ? "Rare" : "Common") + Common.ZeroPad(patternIndex, 2));
                if (DragonCollectionsRecentlyCompleted.IndexOf(patternIndex * 2 + (isRare ? 1 : 0)) < 0) {
                    DragonCollectionsRecentlyCompleted.Add(patternIndex * 2 + (isRare ? 1 : 0));
                }
            }
        }
    }
    public bool HaveFishInCollection(GeneticsClass inGenetics) {
        if (_fishCollection != null) {
            int patternIndex = inGenetics.SkinPatternIndex;
            uint collection = _fishCollection[patternIndex];
            int bitIndex = inGenetics.ColourBaseIndex * GeneticsClass.NUMBER_SPOT_COLOR + inGenetics.ColourSpotIndex;
            uint mask = (uint)1 << bitIndex;
            return (collection & mask) != 0;
        }
        return false;
    }
    public bool WillCompleteCollectionWithFish(GeneticsClass inGenetics) {
        bool isRare = (inGenetics.ColourSpotIndex >= 4);
        int patternIndex = inGenetics.SkinPatternIndex;
        uint collection = (_fishCollection != null && _fishCollection.Length > patternIndex) ? _fishCollection[patternIndex] : 0;
        bool wasComplete = HaveCompletedCollectionMask(collection, isRare);
        int bitIndex = inGenetics.ColourBaseIndex * GeneticsClass.NUMBER_SPOT_COLOR + inGenetics.ColourSpotIndex;
        bool nowComplete = HaveCompletedCollectionMask(collection | ((uint)(1 << bitIndex)), isRare);
        return (!wasComplete && nowComplete);
    }
    public bool HaveCompletedCollection(int inPatternIndex, bool inRare, uint[] inCollection) {
        if (inCollection != null && inCollection.Length > inPatternIndex) {
            uint collectionMask = inCollection[inPatternIndex];
            return HaveCompletedCollectionMask(collectionMask, inRare);
        }
        return false;
    }
    public bool HaveCompletedCollectionMask(uint mask, bool inRare) {
        if (inRare) {
            uint rareMask = 0xF0F0F0F0;
            return ((mask & rareMask) == rareMask);
        }
        uint commonMask = 0x0F0F0F0F;
        return ((mask & commonMask) == commonMask);
    }

    public bool HaveEmptyCollection(int inPatternIndex, bool inRare, uint[] inCollection) {
        if (inCollection != null && inCollection.Length > inPatternIndex) {
            uint collectionMask = inCollection[inPatternIndex];
            uint rareMask = 0xF0F0F0F0;
            uint commonMask = 0x0F0F0F0F;
            return ((inRare && ((collectionMask & rareMask) == 0)) || (!inRare && ((collectionMask & commonMask) == 0)));
        }
        return true;
    }
    public bool AddFishToSlots(GeneticsClass inFish) {
        if (_fishList.Count < _fishSlotCount) {
            _fishList.Add(inFish);
            return true;
        }
        return false;
    }
    public void RemoveFishFromSlots(GeneticsClass inFish) {
        for (int i = 0; i < _fishList.Count; i++) {
            if (_fishList[i] == inFish) {
                _fishList.RemoveAt(i);
                break;
            }
        }
    }
    public GeneticsClass GetFish(int inFishId) {
        for (int i = 0; i < _fishList.Count; i++) {
            if (_fishList[i].Fid == inFishId) {
                return _fishList[i];
            }
        }
        return null;
    }

    public GeneticsClass GetLastPlayedFish(GeneticsClass inFishToSkip = null) {
        if (_fishList == null) { return null; }
        GeneticsClass mostRecentFish = null;
        uint lastUpdateTime = 0;
        for (int i = 0; i < _fishList.Count; i++) {
            GeneticsClass currentFish = _fishList[i];
            if (currentFish != inFishToSkip && currentFish.LastClientUpdate >= lastUpdateTime) {
                mostRecentFish = currentFish;
                lastUpdateTime = currentFish.LastClientUpdate;
            }
        }
        return mostRecentFish;
    }

    public void UpdateCurrentFishIfNone() {
        if (CurrentPondFish == null) {
            CurrentPondFish = GetLastPlayedFish();
        }
    }

    public List<GeneticsClass> FishList { get { return _fishList; } }
    public List<EggDataClass> EggList { get { return _eggList; } }
    public EggDataClass GetEgg(int inEggId) {
        if (_eggList != null) {
            for (int i = _eggList.Count - 1; i >= 0; i--) {
                if (_eggList[i] != null && _eggList[i].Egid == inEggId) {
                    return _eggList[i];
                }
            }
        }
        return null;
    }
    public void AddEggToList(EggDataClass inEggData) {
        _eggList.Add(inEggData);
        UpdateNextEggReadyTimer();
    }
    public void DeleteEgg(int inEggId) {
        EggDataClass egg;
        for (int i = _eggList.Count - 1; i >= 0; i--) {
            egg = _eggList[i];
            if (egg != null && egg.Egid == inEggId) {
                _eggList.RemoveAt(i);
                egg = null;
                UpdateNextEggReadyTimer();
                break;
            }
        }
    }
    public EggDataClass NewEgg { get { return _newEgg; } set { _newEgg = value; } }
    public InboxClass Inbox { get { return _inbox; } }

    public void AddSession(PondSessionClass inSession) {
        if (inSession != null && _sessionQueue != null) {
            if (inSession.clientStart < _lastClientStart) {
                GameClass.HandleError("[AddSession] Session time error. inSession.clientStart: " + inSession.clientStart + ", _lastClientStart: " + _lastClientStart + ", inSession.StartTimeInMilliseconds: " + inSession.StartTimeInMilliseconds + ", _lastSessionEnd: " + inSession.LastSessionEnd, false);
                return;
            }
            _lastClientStart = inSession.clientStart;
            if (_sessionQueue.Count > 0 && !_sessionQueue[_sessionQueue.Count - 1].IsCompleted) {
                GameClass.HandleError("[AddSession] AddSession() called, but previous session is still active. ", true);
                _sessionQueue[_sessionQueue.Count - 1].Stop();
            }
            _sessionQueue.Add(inSession);
        }
        else {
            if (inSession == null) {
                GameClass.HandleError("[AddSession] AddSession() called, but passed a null session", true);
            }
            if (_sessionQueue == null) {
                GameClass.HandleError("[AddSession] AddSession() called, but _sessionQueue is null", true);
            }
        }
    }
    public List<PondSessionClass> SessionQueue { get { return _sessionQueue; } }
    public List<PondSessionClass> SentSessionQueue { get { return _sentSessionQueue; } set { _sentSessionQueue = value; } }
    public PondSessionClass GetSession(List<PondSessionClass> inQueue, string inSessionId) {
        for (int i = inQueue.Count - 1; i >= 0; i--) {
            PondSessionClass sess = inQueue[i];
            if (inSessionId == sess.SessionId) {
                return sess;
            }
        }
        return null;
    }
    public PondSessionClass ExistingOpenSession {
        get {
            PondSessionClass result = null;

            //first preference is the queue
            if (_sessionQueue != null && _sessionQueue.Count > 0) {
                PondSessionClass latestInQueue = _sessionQueue[_sessionQueue.Count - 1];
                if (!latestInQueue.IsCompleted) {
                    result = latestInQueue;
                }
            }
            //second preference is a session recorded in the current fish
            if(result == null) {
                GeneticsClass gen = CurrentPondFish;
                if (gen != null && gen.Session != null && !gen.Session.IsCompleted) {
                    result = gen.Session;
                }
            }
            return result;
        }
    }
    public PondSessionClass CurrentSession {
        get {
            PondSessionClass result = ExistingOpenSession;
            if (result == null) {
                PondSessionClass sess = new PondSessionClass(null);
                AddSession(sess);
                result = sess;
            }
            return result;
        }
    }
    public void CloseLatestSession() {
        PondSessionClass queueSession = ExistingOpenSession;
        if (queueSession != null && !queueSession.IsCompleted) {
            queueSession.Stop();
        }
    }

    public UserProfileClass PlayerProfile { get { return _playerProfile; } }
    public List<UserProfileClass> FriendsProfiles { get { return _friendsProfiles; } }

    public void SavePlayerSocialData(string inName, string inPlatformId, string inPictureUrl) {
        _playerProfile.Name = inName;
        _playerProfile.PlatformId = inPlatformId;
        _playerProfile.PictureUrl = inPictureUrl;
    }
    private void SaveSocialData(UserProfileClass inProfile, UserProfileClass inData) {
        if (inProfile != null && inData != null) {
            inProfile.Name = inData.Name;
            inProfile.PlatformId = inData.PlatformId;
            inProfile.PictureUrl = inData.PictureUrl;
        }
    }
    public void SaveFriendData(string inFriendUid, string inFriendSocialPlatformID) { //this is FB Friends list
        UserProfileClass existingData = GetFriend(inFriendUid);
        if (existingData == null) {
            existingData = new UserProfileClass();
            existingData.Uid = inFriendUid;
            existingData.PlatformId = inFriendSocialPlatformID;
            _friendsProfiles.Add(existingData);
        }
        if (FacebookClass.Obj.FriendsSocialDataList != null && FacebookClass.Obj.FriendsPlatformUids != null) {
            int index = FacebookClass.Obj.FriendsPlatformUids.IndexOf(inFriendSocialPlatformID);
            if (index > -1) {
                SaveSocialData(existingData, FacebookClass.Obj.FriendsSocialDataList[index]);
            }
        }

        if (EVENT_FRIEND_DATA_UPDATED != null) {
            EVENT_FRIEND_DATA_UPDATED(new FriendDataEventArgs(inFriendSocialPlatformID, existingData));
        }
    }
    public void DispatchFriendNotPlayerEvent(string inFriendFbId) {
        if (EVENT_FRIEND_NOT_PLAYER != null) {
            EVENT_FRIEND_NOT_PLAYER(new FriendDataEventArgs(inFriendFbId, null));
        }
    }
    public void RemoveFriendDataByUid(string inFriendUid) {
        for (int i = _friendsProfiles.Count - 1; i >= 0; i--) {
            UserProfileClass before = _friendsProfiles[i];
            if (before.Uid == inFriendUid) {
                _friendsProfiles.Remove(before);

                GameClass.Obj.RemoveServerFriend(inFriendUid); //remove from server

                if (EVENT_FRIEND_DATA_REMOVED != null) {
                    EVENT_FRIEND_DATA_REMOVED(new FriendDataEventArgs(before.PlatformId, before));
                }
                break;
            }
        }
    }
    public UserProfileClass GetFriend(string inFriendUid) {
        for (int i = 0; i < _friendsProfiles.Count;i++) {
            UserProfileClass friend = _friendsProfiles[i];
            if (friend.Uid == inFriendUid) {
                return friend;
            }
        }
        return null;
    }


    public float GetAchievementProgress(int inAchievement) {
        return _achievements.IsSet(inAchievement) ? 1 : 0;
    }
    public void AddNewlyUnlockedAchievements(FlagsClass inNewlyUnlockedAchievements) {
        JSONArray achievements = GameClass.Obj.GameServicesData["achievements"].AsArray;
        for (int i = 0, iLen = inNewlyUnlockedAchievements.Length; i < iLen; i++) {
            if (inNewlyUnlockedAchievements.IsSet(i)) {
                _achievementsRecentlyUnlocked.Set(i);
                _achievements.Set(i);
                JSONNode achievementData = achievements[i];
                GiveRewards(achievementData["rewards"].Value);
                FirebaseAnalyticsClass.LogAchievement(achievementData["displayName"]);
                InfoPanelNewAchievementClass panel = PrefabInstantiator.Obj.MakeInfoPanel().AddComponent<InfoPanelNewAchievementClass>();
                panel.Initialise(i, achievementData);
                if (GameServicesClass.Authenticated) {
                    UpdateAchievementToSocialPlatform(achievementData, 1);
                }
            }
        }
    }
    public FlagsClass GetAchievementsRecentlyUnlocked() {
        return _achievementsRecentlyUnlocked;
    }
    public void ResetAchievementsRecentlyUnlocked() {
        _achievementsRecentlyUnlocked.Reset();
    }
    public void UpdateAchievementToSocialPlatform(JSONNode inAchievementData, float inAchievementProgress) {
        if (GameServicesClass.Authenticated) {
            string googlePlayGamesId = null;
            googlePlayGamesId = inAchievementData["googlePlayGamesID"].Value;
            if (!string.IsNullOrEmpty(googlePlayGamesId)) {
                if (inAchievementProgress == 1f) {
                    GameServicesClass.UnlockAchievement(googlePlayGamesId);
                }
                else {
                    GameServicesClass.UpdateAchievementProgress(googlePlayGamesId, inAchievementProgress);
                }
            }
        }
    }
    public void SynchroniseAchievementsToSocialPlatform() {
        if (GameServicesClass.Authenticated && GameClass.Obj.GameServicesData != null) {
            JSONArray achievements = GameClass.Obj.GameServicesData["achievements"].AsArray;
            if (achievements != null) {
                for (int i = 0, iLen = achievements.Count; i < iLen; i++) {
                    if (GetAchievementProgress(i) == 1) { //only completed achievements are sent to the socials
                        JSONNode achievementData = achievements[i];
                        UpdateAchievementToSocialPlatform(achievementData, 1);
                    }
                }
            }
        }
    }

    public void UpdateLeaderboardScore(string inLeaderboardName, float inNewScore) {
        if (GameServicesClass.Authenticated) {
            UpdateLeaderboardScoreToSocialPlatform(inLeaderboardName, inNewScore);
        }
    }
    public JSONNode GetGameServicesLeaderboardData (string inLeaderboardName) {
        if (GameClass.Obj.GameServicesData != null) {
            JSONNode leaderboards = GameClass.Obj.GameServicesData["leaderboards"];
            if (leaderboards != null) {
                return leaderboards[inLeaderboardName];
            }
        }
        return null;
    }
    public void UpdateLeaderboardScoreToSocialPlatform(string inLeaderboardName, float inLeaderboardScore) {
        JSONNode leaderboardData= GetGameServicesLeaderboardData(inLeaderboardName);
        if (GameServicesClass.Authenticated && leaderboardData != null) {
            string googlePlayGamesId = null;
            googlePlayGamesId = leaderboardData["googlePlayGamesID"].Value;
            if (googlePlayGamesId != null) {
                GameServicesClass.UpdateLeaderboardScore(googlePlayGamesId, inLeaderboardScore);
            }
        }
    }
    public void SynchroniseLeaderboardsToSocialPlatform() {
        if (GameServicesClass.Authenticated) {
            UpdateLeaderboardScore(LEADERBOARD_DRAGON_POINTS, DragonPoints);
        }
    }

    public void SetFlag(bool inValue, int inFlag) {
        bool isFlagSet = (_flags & inFlag) != 0;
        if (inValue != isFlagSet) {
            if (inValue) {
                _flags |= inFlag;
            }
            else {
                _flags &= ~inFlag;
            }
            CurrentSession.AddAction("SET_USER_FLAGS|" + _flags);
        }
    }
    public int PreferenceFlags { get { return _flags; } }

    public URLVariables PendingData { set { _pendingData = value; } }
    public bool HasPendingData { get { return _pendingData != null; } }
    public void LoadPendingData() { Load(_pendingData); _pendingData = null; }
    public int NumberOfReadyEggs() {
        int numEggsReady = 0;
        if (_eggList != null) {
            for (int i = _eggList.Count - 1; i >= 0; i--) {
                EggDataClass egg = _eggList[i];
                if (egg != null && egg.PercentageOfIncubationComplete >= 1.0) {
                    numEggsReady++;
                }
            }
        }
        return numEggsReady;
    }
    public int NextEggIdToBeReady { get { return _nextEggIdToBeReady; } }

    private void UpdateNextEggReadyTimer() {
        int soonestEggSeconds = -1;
        EggDataClass soonestEgg = null;
        if (_eggList != null) {
            for (int i = _eggList.Count - 1; i >= 0; i--) {
                EggDataClass egg = _eggList[i];
                int secondsRemaining = egg != null ? egg.ClientSecondsRemainingUntilHatch : -1;
                if (secondsRemaining > 0) { //if the incubation time is already lapsed, it's a different scenario (WaitingForAllocation etc)
                    if (secondsRemaining < soonestEggSeconds || soonestEgg == null) {
                        soonestEggSeconds = secondsRemaining;
                        soonestEgg = egg;
                    }
                }
            }
        }
        if (soonestEgg != null) {
            if (_nextEggReadyTimer != null) {
                CoroutineUtility.StopPreviousCoroutine(_nextEggReadyTimer);
            }
            _nextEggReadyTimer = CoroutineUtility.DelayCall(soonestEggSeconds, OnNextEggReadyTimerHandler);
            _nextEggIdToBeReady = soonestEgg.Egid;
        }
        else {
            _nextEggIdToBeReady = -1;
        }
        GameClass.Obj.UpdateLocalNotifications();
    }

    private void OnNextEggReadyTimerHandler() {
        if (_nextEggIdToBeReady >= 0 && EVENT_EGG_READY != null) {
            EVENT_EGG_READY(this, System.EventArgs.Empty);
        }
        UpdateNextEggReadyTimer();
    }

    public JSONClass GetRewardsData(string inRewardType) {
        JSONClass rewards = GameClass.Obj.PondData["rewards"].AsObject;
        JSONClass rewardData = null;
        if (rewards.ContainsKey(inRewardType)) {
            rewardData = rewards[inRewardType].AsObject;
        }
        else if (inRewardType.IndexOf("patternRare") == 0) {
            rewardData = rewards["patternRareDefault"].AsObject;
        }
        else if (inRewardType.IndexOf("patternCommon") == 0) {
            rewardData = rewards["patternCommonDefault"].AsObject;
        }
        else if (inRewardType.IndexOf("pattern") == 0) {
            rewardData = rewards["patternDefault"].AsObject;
        }
        else if (inRewardType.IndexOf("dragonRare") == 0) {
            rewardData = rewards["dragonRareDefault"].AsObject;
        }
        else if (inRewardType.IndexOf("dragonCommon") == 0) {
            rewardData = rewards["dragonCommonDefault"].AsObject;
        }
        else if (inRewardType.IndexOf("dragon") == 0) {
            rewardData = rewards["dragonDefault"].AsObject;
        }
        return rewardData;
    }
    public void GiveRewards(string inRewardType) {
        GiveRewardsJson(GetRewardsData(inRewardType));
    }
    public void GiveRewardsJson(JSONNode rewardData) {
        if (rewardData != null) {
            if (rewardData.ContainsKey("pearls")) {
                int pearls = rewardData["pearls"].AsInt;
                PremiumCurrency += pearls;
                FirebaseAnalyticsClass.LogEarnInGameCurrency("PearlEarn", pearls);
            }
            if (rewardData.ContainsKey("d_points")) {
                int dragonBefore = DragonPoints;
                DragonPoints += rewardData["d_points"].AsInt;
                int dragonAfter = DragonPoints;

                JSONArray collectorsKoi = GameClass.Obj.PondData["collectorsKoi"].AsArray;
                for (int i = 0, iLen = collectorsKoi.Count; i < iLen; i++) {
                    int dPointsRequired = collectorsKoi[i]["d_points"].AsInt;
                    if (dragonBefore < dPointsRequired && dragonAfter >= dPointsRequired) {
                        int patternIndex = collectorsKoi[i]["pattern"].AsInt;
                        uint[] fishCollection = GameClass.Obj.GameData.FishCollection;
                        if (fishCollection[patternIndex] == 0) {
                            CollectorsPatternIndexRecentlyUnlocked.Add(patternIndex);
                        }
                    }
                }
            }
            if (rewardData.ContainsKey("awakens")) {
                int awakens = rewardData["awakens"].AsInt;
                Awakens += awakens;
                FirebaseAnalyticsClass.LogEarnInGameCurrency("AwakenEarn", awakens);
            }
            if (rewardData.ContainsKey("essence")) {
                int essence = rewardData["essence"].AsInt;
                EssenceCurrency += essence;
                FirebaseAnalyticsClass.LogEarnInGameCurrency("EssenceEarn", essence);
            }
        }
    }

    public bool NewGift { get { return _newGift; } set { _newGift = value; } }

    public int SecondsSinceLastAskPlayerRateUsTime {
        get {
            int now = Common.ConvertToUnixTimestampInt(System.DateTime.UtcNow);
            return now - _lastAskPlayerRateUsTime;
        }
    }

    public void SetNowAsLastAskPlayerRateUsTime() {
        _lastAskPlayerRateUsTime = Common.ConvertToUnixTimestampInt(System.DateTime.UtcNow);
    }

    public int UserCreatedTime { get { return _userCreatedTime; } }

    public bool SpecialOffersSeen { get { return _specialOffersSeen; } set { _specialOffersSeen = value; } }

    public bool SpecialOffersRedDotVisible { get { return _specialOffersExist && !_specialOffersSeen; } }

    public void PrepareOnStartGame() {
        ValidateSpecialOfferSeenOnGameStart();
    }
    
    public void StorePurchaseSuccessful() {
        ValidateSpecialOfferSeenOnGameStart();
    }

    private void ValidateSpecialOfferSeenOnGameStart() {
        bool offersExist = false;

        JSONNode itemPearlsData = GameClass.Obj.GetItemDataPearls();
        for(int i = 0; i < itemPearlsData.Count; i++) {
            JSONNode itemPearlData = itemPearlsData[i];
            if (GameShopClass.IsSpecialOfferProduct(itemPearlData) && GameShopClass.IsSpecialOfferProductValid(itemPearlData)) {
                offersExist = true;
                break;
            }
        }
        _specialOffersExist = offersExist;
    }

    public bool WantToWatchAnotherVideoAd { get { return _wantToWatchAnotherVideoAd; } set { _wantToWatchAnotherVideoAd = value; } }

    public string ServerFacebookUid {
        get {
            return _facebookUid;
        }

        set {
            if (!string.IsNullOrEmpty(value)) {
                _facebookUid = value;
            }
        }
    }

    public string ServerGameServicesUid {
        get {
            return _gameServicesUid;
        }
        set {
            if (!string.IsNullOrEmpty(value)) {
                _gameServicesUid = value;
            }
        }
    }

    public string[] DailyRewards { get { return _dailyRewardDataArray; } }
    public bool HasNewDailyRewards { get { return _dailyRewardDataArray != null && _dailyRewardDataArray.Length > 0 && _dailyRewardDataArray[0] == "1"; } }
}
#endif
