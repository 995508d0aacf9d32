/*
 * Drives the shop, ads, in-house interstitial, Facebook sign-in, game restore, achievements,
 * quests and inbox through the started game, checking both the client's GameData and the server's
 * Player record fetched by device uid. Helpers open a screen by pushing it on the navigator and
 * waiting a second, collect only rows that hold data, and count how many of an event's handlers
 * belong to one object, showing that rebuilt or destroyed rows neither double nor keep their
 * subscriptions. PayingStore wraps the game's store controller so a purchase is processed as paid,
 * and WithCrc rewrites a PNG header checksum after a width change. Facebook identity comes from
 * environment variables that each social test clears in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop, ads and social jobs through the started game and the server stand-in.
/// </summary>
public class ShopSocialTests
{
	private static Player ServerPlayer()
	{
		// The server's player is matched to the client by the profile's device uid.
		return GameHarness.Server.World.PlayerOfDevice(GameClass.Obj.GameData.PlayerProfile.Uid);
	}

	/// <summary>
	/// The screen's rows that hold data.
	/// </summary>
	private static List<T> Rows<T>(MonoBehaviour inScreen) where T : ListItemBaseClass
	{
		List<T> rows = new List<T>();
		foreach (T row in inScreen.GetComponentsInChildren<T>())
		{
			// Rows without Data are left out, so counts compare with the data lists rather than
			// with every row object under the screen.
			if (row.Data != null)
			{
				rows.Add(row);
			}
		}
		return rows;
	}

	/// <summary>
	/// How many of the event's handlers are inTarget's.
	/// </summary>
	private static int HandlerCount(Delegate inEvent, object inTarget)
	{
		// A null event has no handlers and gives 0; otherwise only handlers whose Target is this
		// exact object are counted, so a list subscribed twice would give 2.
		return inEvent == null ? 0 : Array.FindAll(inEvent.GetInvocationList(), x => ReferenceEquals(x.Target, inTarget)).Length;
	}

	private static T OpenScreen<T>() where T : ScreenPanelBaseClass
	{
		GameController.Obj.screenNavigator.Push(typeof(T));
		// One second lets the push transition finish before the screen is fetched.
		GameHarness.RunFor(1f);
		return GameController.Obj.GetScreen<T>();
	}

	[Fact]
	public void EssenceShopListsTheItemDataProductsWithTheirPrices()
	{
		GameHarness.StartGame();
		ScreenShopGetEssencesClass shop = OpenScreen<ScreenShopGetEssencesClass>();
		JSONNode essence = GameClass.Obj.GetItemDataEssences();

		// Rows fill in over frames, so the test waits until their count matches the item data
		// before reading them.
		Assert.True(GameHarness.RunUntil(() => Rows<ListItemEssenceClass>(shop).Count == essence.Count, 10f));
		List<ListItemEssenceClass> rows = Rows<ListItemEssenceClass>(shop);
		for (int i = 0; i < essence.Count; i++)
		{
			// Row i must match item i's first entry: its id, its price as a dollar sign before
			// UsdEstimate (4.99 shows as $4.99), and its quantity.
			ListItemDataPremiumClass data = (ListItemDataPremiumClass)rows[i].Data;
			Assert.Equal(essence[i][0]["id"].Value, data.Identifier);
			Assert.Equal("$" + essence[i][0]["UsdEstimate"].Value, data.Price);
			Assert.Equal(essence[i][0]["quantity"].AsInt, data.PurchaseQty);
		}

		// An offer that has ended drops its row at the next receipt check; the rebuilt list is
		// subscribed once, and again after the pearls shop opened over it has closed.
		ListControlGetEssencesClass list = shop.GetComponentInChildren<ListControlGetEssencesClass>();
		Func<int> handlers = () => HandlerCount(InAppPurchaseStore.ReceiptValidationEvent, list);
		// A first receipt check rebuilds the list with both offers; the edit below then changes
		// the node GetItemDataEssences returned, which the next rebuild reads.
		InAppPurchaseStore.ReceiptValidationEvent();
		essence[1][0]["validity_either"] = JSON.Parse("{\"end\": 1}");
		// The second check rebuilds the list without the ended offer, leaving one row, and the
		// list still has exactly one handler after both rebuilds.
		InAppPurchaseStore.ReceiptValidationEvent();
		GameHarness.RunFor(1f);
		Assert.Single(Rows<ListItemEssenceClass>(shop));
		Assert.Equal(1, handlers());
		OpenScreen<ScreenShopGetPearlsClass>();
		GameController.Obj.screenNavigator.Pop();
		GameHarness.RunFor(1f);
		Assert.Equal(1, handlers());
	}

	[Fact]
	public void PurchaseTapEndsUnpaidWithTheFailureMessage()
	{
		GameHarness.StartGame();
		ScreenShopGetEssencesClass shop = OpenScreen<ScreenShopGetEssencesClass>();
		Assert.True(GameHarness.RunUntil(() => Rows<ListItemEssenceClass>(shop).Count > 0, 10f));
		int essenceBefore = GameClass.Obj.GameData.EssenceCurrency;

		// The game's own store does not pay, so tapping the first row ends in the failure alert
		// with essence unchanged on both sides and no paying flag.
		Rows<ListItemEssenceClass>(shop)[0].GetComponent<RipplingButtonClass>().onClick.Invoke();

		Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlert("The purchase could not be completed") != null, 10f));
		Assert.Equal(essenceBefore, GameClass.Obj.GameData.EssenceCurrency);
		Assert.Equal(essenceBefore, ServerPlayer().Essence);
		Assert.False(GameClass.Obj.FlagPayingPlayer);
	}

	/// <summary>
	/// Test code only: the billing service paying for every purchase of the game's store.
	/// </summary>
	private class PayingStore : IStoreController
	{
		/// <summary>
		/// The game's original controller, kept only so its product list can be passed through.
		/// </summary>
		private readonly IStoreController _unpaidStore;

		public PayingStore(IStoreController inUnpaidStore)
		{
			_unpaidStore = inUnpaidStore;
		}

		public ProductCollection products
		{
			get { return _unpaidStore.products; }
		}

		public void InitiatePurchase(Product inProduct)
		{
			// The purchase is posted to the engine loop, so IAP processes it as paid on a later
			// frame rather than inside the tap's click handler.
			EngineLoop.Post(() => IAP.Obj.ProcessPurchase(new PurchaseEventArgs(inProduct)));
		}

		public void ConfirmPendingPurchase(Product inProduct)
		{
		}
	}

	[Fact]
	public void PaidPurchaseIsCreditedThroughTheServersReceiptCheck()
	{
		GameHarness.StartGame();
		ScreenShopGetEssencesClass shop = OpenScreen<ScreenShopGetEssencesClass>();
		Assert.True(GameHarness.RunUntil(() => Rows<ListItemEssenceClass>(shop).Count > 0, 10f));
		// IAP's private controller is read by reflection so it can be wrapped, then OnInitialized
		// swaps the paying wrapper in.
		IStoreController unpaidStore = (IStoreController)typeof(IAP).GetField("_storeController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(IAP.Obj);
		IAP.Obj.OnInitialized(new PayingStore(unpaidStore), null);
		GameHarness.RunFor(0.5f);
		ListItemEssenceClass row = Rows<ListItemEssenceClass>(shop)[0];
		// The expected balance is the current essence plus the row's quantity; with 100 held and a
		// 500 pack the test waits for 600.
		int essence = GameClass.Obj.GameData.EssenceCurrency + ((ListItemDataPremiumClass)row.Data).PurchaseQty;

		row.GetComponent<RipplingButtonClass>().onClick.Invoke();

		// The essence arrives only after the server's receipt check; the server then holds the
		// same balance and the player is flagged as paying.
		Assert.True(GameHarness.RunUntil(() => GameClass.Obj.GameData.EssenceCurrency == essence, 10f));
		Assert.Equal(essence, ServerPlayer().Essence);
		Assert.True(GameClass.Obj.FlagPayingPlayer);
	}

	[Fact]
	public void RewardedVideoRowGrantsItsRewardThroughTheAds()
	{
		GameHarness.StartGame();
		ScreenShopGetPearlsClass shop = OpenScreen<ScreenShopGetPearlsClass>();
		// The row is searched again on every call, picking the one whose data type is the
		// incentivised ad type, since rows can be rebuilt between calls.
		Func<ListItemPearlsClass> videoRow = () => Rows<ListItemPearlsClass>(shop).Find(x => ((ListItemDataPremiumClass)x.Data).Type == ListItemDataPremiumClass.INCENTIVISED_ADS);
		Assert.True(GameHarness.RunUntil(() => videoRow() != null && AdsManager.Obj.RewardVideoAvailable(), 10f));
		GameDataClass gameData = GameClass.Obj.GameData;
		int pearlsBefore = gameData.PremiumCurrency;
		int reward = ((ListItemDataPremiumClass)videoRow().Data).PurchaseQty;

		videoRow().GetComponent<RipplingButtonClass>().onClick.Invoke();

		// The ad reward reaches the client first; the tick below sends it, and the server then
		// shows the same pearls and one ad view today.
		Assert.True(GameHarness.RunUntil(() => gameData.PremiumCurrency == pearlsBefore + reward, 5f));
		GameClass.Obj.CommunicationsTickHandler();
		Assert.True(GameHarness.RunUntil(() => ServerPlayer().Pearls == pearlsBefore + reward, 10f));
		Assert.Equal(1, ServerPlayer().AdViewsToday);

		// Set up again, as a rebuilt list sets it up, the row hears each ad event once; destroyed,
		// it hears none.
		ListItemPearlsClass row = videoRow();
		Func<int> rowHandlers = () => HandlerCount(AdsManager.Obj.OnVideoLoaded, row);
		// Setting Data runs the row's setup again, which must replace its ad subscription rather
		// than add a second one.
		row.Data = new ListItemDataPremiumClass(GameClass.Obj.GetItemDataPearls()[0][0].AsObject);
		Assert.Equal(1, rowHandlers());
		UnityEngine.Object.Destroy(row.gameObject);
		// Unity destroys the object at the end of the frame, so a short run is needed before its
		// handlers are gone.
		GameHarness.RunFor(0.1f);
		Assert.Equal(0, rowHandlers());
	}

	[Fact]
	public void InHouseInterstitialLoadsFromTheServerThenFromTheCacheAndShows()
	{
		GameHarness.StartGame();
		string cacheName = CallableInterstitial.IN_HOUSE_INTERSTITIAL_PREFIX + "promo_pearls.png";
		// The first load fetches the image from the server and writes it into the cache under the
		// prefixed name.
		Assert.True(GameHarness.RunUntil(() => NORRATRACache.ReadFromNORRATRACache(cacheName) != null, 5f));

		// A wider image in the cache shows that the second load takes the cached file.
		byte[] wider = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "cdn", "interstitials", "promo_pearls.png"));
		// After the 8-byte PNG signature and the chunk length and type, bytes 16 to 19 hold the
		// header width big-endian; byte 19 is its last byte, and the assert below expects a width
		// of 20.
		wider[19] = 20;
		// The header checksum is recomputed so it matches the edited width before the file goes
		// back into the cache.
		NORRATRACache.WriteIntoNORRATRACache(cacheName, WithCrc(wider));
		CallableInterstitial interstitial = CallableInterstitial.Obj;
		interstitial.LoadInterstitialData(GameClass.Obj.GameData.PlayerProfile.Uid, 1);

		Assert.True(GameHarness.RunUntil(() => interstitial.IsLoaded, 5f));
		// A width of 20 can only come from the edited cached file, showing the second load read
		// the cache rather than the server.
		Assert.Equal(20, interstitial.GetComponent<Image>().sprite.texture.width);
		Assert.True(CallableInterstitial.TryShowCallableInterstitial(true));
		Assert.True(GameHarness.RunUntil(() => interstitial.State == CallableInterstitial.InterstitialState.HasFadedInFully, 5f));
		// Once fully faded in, the interstitial's parent canvas group blocks raycasts, so taps do
		// not reach what lies under it.
		Assert.True(interstitial.transform.parent.GetComponent<CanvasGroup>().blocksRaycasts);
	}

	/// <summary>
	/// The PNG header chunk's checksum again, after its width was changed.
	/// </summary>
	private static byte[] WithCrc(byte[] inPng)
	{
		// PNG's CRC-32: start at all ones, fold in each byte one bit at a time, lowest bit first,
		// with the reflected polynomial 0xedb88320, then invert.
		uint crc = 0xffffffff;
		// Bytes 12 to 28 are the header chunk's 4-byte type and 13 data bytes, which the checksum
		// covers; the length field before them is not included.
		for (int i = 12; i < 29; i++)
		{
			crc ^= inPng[i];
			for (int bit = 0; bit < 8; bit++)
			{
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1;
			}
		}
		crc ^= 0xffffffff;
		// The checksum is stored big-endian in bytes 29 to 32, right after the header data; the
		// array is changed in place and returned.
		inPng[29] = (byte)(crc >> 24);
		inPng[30] = (byte)(crc >> 16);
		inPng[31] = (byte)(crc >> 8);
		inPng[32] = (byte)crc;
		return inPng;
	}

	/// <summary>
	/// Taps the button that the screen's field inButton holds.
	/// </summary>
	private static void Tap(MonoBehaviour inScreen, string inButton)
	{
		// Transform.Find with a plain name looks only at direct children, so the button must sit
		// directly under the screen.
		inScreen.transform.Find(inButton).GetComponent<RipplingButtonClass>().onClick.Invoke();
	}

	/// <summary>
	/// Starts a new player and signs in to Facebook with the friends screen's connect button, as
	/// inUid with the friends inFriendUids; the caller resets both settings.
	/// </summary>
	private static ScreenFriendsClass StartSignedIn(string inUid, string inFriendUids)
	{
		// Both Facebook settings are set before StartGame so the new player's sign-in uses them.
		Environment.SetEnvironmentVariable("FACEBOOK_UID", inUid);
		Environment.SetEnvironmentVariable("FACEBOOK_FRIEND_UIDS", inFriendUids);
		GameHarness.StartGame();
		ScreenFriendsClass screen = OpenScreen<ScreenFriendsClass>();
		Tap(screen, "_connectFbButton");
		// Sign-in counts as done once the server's player for this device holds the Facebook uid.
		Assert.True(GameHarness.RunUntil(() => ServerPlayer().FacebookUid == inUid, 10f));
		return screen;
	}

	private static void ResetFacebookSettings()
	{
		Environment.SetEnvironmentVariable("FACEBOOK_UID", null);
		Environment.SetEnvironmentVariable("FACEBOOK_FRIEND_UIDS", null);
	}

	[Fact]
	public void FriendsScreenListsTheFacebookFriendWhoPlays()
	{
		string uidA = "fb" + Guid.NewGuid().ToString("N");
		string uidB = "fb" + Guid.NewGuid().ToString("N");
		try
		{
			// Player A signs in listing B as a friend; the second call starts a new game as B
			// listing A.
			StartSignedIn(uidA, uidB);
			Player playerA = ServerPlayer();
			ScreenFriendsClass screen = StartSignedIn(uidB, uidA);

			// B's friends screen must show a ranking row for A, and the server must list B among
			// A's friends.
			Assert.True(GameHarness.RunUntil(() => Rows<ListItemRankingClass>(screen).Exists(x => ((ListItemDataRankingClass)x.Data).Uid == playerA.Uid), 10f));
			Assert.Contains(ServerPlayer().Uid, playerA.Friends);
		}
		finally
		{
			ResetFacebookSettings();
		}
	}

	[Fact]
	public void RestoreButtonListsTheOtherGameOfTheSameAccountAndRestoresIt()
	{
		string uid = "fb" + Guid.NewGuid().ToString("N");
		try
		{
			StartSignedIn(uid, null);
			Player account = ServerPlayer();
			// A second new game signs in with the same Facebook uid, so the account now has two
			// games.
			StartSignedIn(uid, null);
			// Signing in offers the other game at once; the player closes the offer, then asks for it.
			PopupRestoreGameClass popup = GameController.Obj.GetPopup<PopupRestoreGameClass>();
			Assert.True(GameHarness.RunUntil(() => popup.isActiveAndEnabled, 10f));
			Tap(popup, "_closeButton");
			Assert.True(GameHarness.RunUntil(() => !popup.isActiveAndEnabled, 2f));
			PopupAccountLoginClass login = GameController.Obj.GetPopup<PopupAccountLoginClass>();
			login.Show();
			GameHarness.RunFor(1f);
			Tap(login, "_restoreButton");

			// The restore button opens the restore popup again, listing exactly one other game:
			// the first one.
			Assert.True(GameHarness.RunUntil(() => popup.isActiveAndEnabled, 10f));
			Assert.True(GameHarness.RunUntil(() => Rows<ListItemAccountClass>(popup).Count == 1, 10f));
			ListItemAccountClass row = Rows<ListItemAccountClass>(popup)[0];
			Assert.Equal(account.Uid, ((ListItemDataAccountClass)row.Data).Uid);
			row.GetComponentInChildren<RipplingButtonClass>().onClick.Invoke();
			Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlertButton("Yes") != null, 2f));
			GameHarness.ClickAlertButton("Yes");

			// Confirming restarts the game, so the start count reaches two and this device's
			// server player is the very first account.
			Assert.True(GameHarness.RunUntil(() => GameHarness.StartGameCount == 2, 20f));
			Assert.Same(account, ServerPlayer());
		}
		finally
		{
			ResetFacebookSettings();
		}
	}

	[Fact]
	public void AchievementsScreenShowsEachAchievementWithItsProgress()
	{
		GameHarness.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		// Fifty prey of subtype 1 are recorded locally and sent by the tick; the wait ends when
		// achievement 1's progress reaches 1.
		for (int i = 0; i < 50; i++)
		{
			gameData.CurrentSession.AddPreyEaten(1);
		}
		GameClass.Obj.CommunicationsTickHandler();
		Assert.True(GameHarness.RunUntil(() => gameData.GetAchievementProgress(1) == 1, 10f));

		ScreenAchievementsClass screen = OpenScreen<ScreenAchievementsClass>();

		JSONArray achievements = GameClass.Obj.GameServicesData["achievements"].AsArray;
		List<ListItemAchievementsClass> rows = Rows<ListItemAchievementsClass>(screen);
		// Rows follow the achievements list order; only the row at index 1 shows progress 1 and
		// its red dot.
		Assert.Equal(achievements.Count, rows.Count);
		for (int i = 0; i < rows.Count; i++)
		{
			ListItemDataAchievementClass data = (ListItemDataAchievementClass)rows[i].Data;
			Assert.Equal(achievements[i]["displayName"].Value, data.Name);
			Assert.Equal(i == 1 ? 1 : 0, data.Progress);
			Assert.Equal(i == 1, rows[i].transform.Find("_redDotImage").gameObject.activeSelf);
		}

		// The unlocked row, reused for another unlocked achievement, shows that one's icon.
		ListItemDataAchievementClass other = (ListItemDataAchievementClass)rows[0].Data;
		// Row 1 is given row 0's name, icon and rewards with progress 1, so the icon check shows a
		// reused unlocked row updates its image.
		rows[1].Data = new ListItemDataAchievementClass(other.Name, other.Description, other.Icon, other.Rewards, 1, false);
		Assert.Equal(other.Icon, rows[1].transform.Find("_achievementImage").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void DailyQuestFromTheStartDataIsShownProgressedAndClaimed()
	{
		GameHarness.StartGame();
		Player player = ServerPlayer();
		Quest quest = player.Quests[0];
		// The passing true includes inactive children, since the level unlock popup holding the
		// panel need not be shown.
		ChallengeDisplayPanel panel = GameController.Obj.GetPopup<PopupLevelUnlockClass>().GetComponentsInChildren<ChallengeDisplayPanel>(true)[0];
		Func<string, bool> shows = inText => Array.Exists(panel.GetComponentsInChildren<Text>(true), x => x.text == inText);
		// The panel shows progress as done over required; with 5 required it reads 0/5, then 5/5
		// after the loop, before any tick is sent.
		Assert.True(shows("0/" + quest.Required));

		for (int i = 0; i < quest.Required; i++)
		{
			GameClass.Obj.GameData.CurrentSession.AddPreyEaten(quest.Subtype);
		}
		Assert.True(shows(quest.Required + "/" + quest.Required));
		GameClass.Obj.CommunicationsTickHandler();
		// After the tick the server marks the quest completed; the claim button's tick below then
		// marks it claimed and its pearls match the client's.
		Assert.True(GameHarness.RunUntil(() => quest.Completed && GameClass.Obj.GameData.SentSessionQueue.Count == 0, 10f));

		panel.GetComponentInChildren<PulsingButtonClass>(true).onClick.Invoke();
		GameClass.Obj.CommunicationsTickHandler();
		Assert.True(GameHarness.RunUntil(() => quest.Claimed && GameClass.Obj.GameData.SentSessionQueue.Count == 0, 10f));
		Assert.Equal(player.Pearls, GameClass.Obj.GameData.PremiumCurrency);
		Assert.NotNull(GameHarness.FindAlert("You have been rewarded"));
	}

	[Fact]
	public void InboxAcceptAndRejectRowsReachTheServer()
	{
		GameHarness.StartGame();
		Player player = ServerPlayer();
		int pearlsBefore = player.Pearls;
		ScreenInboxClass inbox = OpenScreen<ScreenInboxClass>();
		List<ListItemInboxItemClass> rows = Rows<ListItemInboxItemClass>(inbox);
		ListItemInboxItemClass fishRow = rows.Find(x => ((ListItemDataInboxItemClass)x.Data).InboxItem.Type == InboxItemClass.ItemType.fish);
		ListItemInboxItemClass pearlsRow = rows.Find(x => ((ListItemDataInboxItemClass)x.Data).InboxItem.Type == InboxItemClass.ItemType.pearls);

		// Deleting the fish row asks for confirmation, so Yes is clicked before the pearls row is
		// accepted.
		fishRow.DeleteItemHandler();
		GameHarness.ClickAlertButton("Yes");
		pearlsRow.AcceptItemHandler();

		Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlert("You have been rewarded") != null, 10f));
		// Both actions reach the server: its inbox is empty, its pearls grew by 10, and the
		// client's balance matches.
		Assert.Empty(player.Inbox);
		Assert.Equal(pearlsBefore + 10, player.Pearls);
		Assert.Equal(player.Pearls, GameClass.Obj.GameData.PremiumCurrency);
	}

	[Fact]
	public void ShopRefusesASpendLargerThanTheBalance()
	{
		GameHarness.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		PondSessionClass session = gameData.CurrentSession;
		int essence = gameData.EssenceCurrency;
		EggDataClass egg = new EggDataClass(1, (string)null, null, GameClass.Obj.ServerTimeNow);
		// Pearls are set one below the egg's hatch-now cost, so that purchase must be refused.
		gameData.PremiumCurrency = egg.HatchNowCost - 1;

		// The essence buy asks for one more than the balance; with 40 held it asks for 41 under
		// the action DCO|2|41|essence.
		Assert.False(GameShopClass.BuyEssenceItem("DCO", "|2|" + (essence + 1) + "|essence", essence + 1, 2, -1, ServerInterfaceClass.DeliveryType.Guaranteed));
		Assert.NotNull(GameHarness.FindAlert("enough essence"));
		Assert.False(GameShopClass.BuyHatchNow(egg));
		Assert.NotNull(GameHarness.FindAlert("enough pearls"));

		// Neither refusal changes a balance or queues an action, and the session's delivery type
		// stays Normal although the essence buy asked for Guaranteed.
		Assert.Equal(essence, gameData.EssenceCurrency);
		Assert.Equal(egg.HatchNowCost - 1, gameData.PremiumCurrency);
		Assert.False(session.IsActionAlreadyAdded("DCO|2|" + (essence + 1) + "|essence"));
		Assert.False(session.IsActionAlreadyAdded("HATCH_NOW|1|" + egg.HatchNowCost));
		Assert.Equal(ServerInterfaceClass.DeliveryType.Normal, session.deliveryType);
	}
}
