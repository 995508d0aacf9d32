/*
 * Drives the zen pond from a started game. Tests push the decoration shop or the pond screen,
 * advance time with GameHarness.RunFor, feed fake touches through Input.SetTouches and tap buttons
 * found by name. They then compare the client's GameData with the harness server's player, which
 * is read under a lock on its World. Positions are given in pond units and turned into screen
 * pixels by PondToScreen. Server layouts are polled by ServerLayout, because edits reach the
 * server only after frames run. The last data test needs no game and checks only the layout
 * format.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameServer;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The zen pond, its decorations and the decoration shop, through the game as the start joins it.
/// </summary>
public class ZenPondTests
{
	/// <summary>
	/// The tests assume the started game defines these template ids: a rock, a lily tagged as a
	/// plant, and a lantern with its own prefab whose purchase goes through InAppPurchaseStore.
	/// </summary>
	private const int ROCK_TID = 1;
	private const int LILY_TID = 2;
	private const int LANTERN_TID = 3;

	[Fact]
	public void DecorationShopListsRowsByCategoryAndATapPreviewsTheDecorationInTheOwnPond()
	{
		PondTestHelper.StartGame();
		// The lily, a plant, is a curio too, and is still listed once in the essence tab.
		GameClass.Obj.ZenPondDecorationData[LILY_TID]["tag"].Add("curio");
		GameController.Obj.screenNavigator.Push(typeof(ScreenShopDecorationClass));
		GameHarness.RunFor(1f);
		ScreenShopDecorationClass shop = GameController.Obj.GetScreen<ScreenShopDecorationClass>();

		// RowTids sorts the ids, so the check ignores row order. The first tab lists the rock and
		// the lily, and the lantern is not among them.
		Assert.Equal(new int[] { ROCK_TID, LILY_TID }, RowTids(shop));
		Toggle[] tabs = shop.GetComponentsInChildren<Toggle>();
		// The toggles are indexed by the DecoCategory value, so this relies on
		// GetComponentsInChildren returning the tabs in enum order.
		tabs[(int)ScreenShopDecorationClass.DecoCategory.PLANT].isOn = true;
		GameHarness.RunFor(1f);
		Assert.Equal(new int[] { LILY_TID }, RowTids(shop));

		// The only row left is the lily. Tapping it opens the player's own pond in edit mode with
		// the lily selected as an unplaced preview. It is not in ZenPondDecorationPlacements until
		// bought, and the buy button shows.
		PondTestHelper.Tap(shop.GetComponentInChildren<ListItemDecorationClass>().GetComponent<RipplingButtonClass>());

		ScreenZenPondClass pondScreen = GameController.Obj.GetScreen<ScreenZenPondClass>();
		Assert.Same(pondScreen, GameController.Obj.screenNavigator.activeScreen);
		Assert.True(ScreenZenPondClass.IsInUserPond);
		Assert.True(ZenPondTouchHandlerClass.IsEditing);
		Assert.Equal(LILY_TID, ZenPondClass.Obj.SelectedDecorationData.tid);
		Assert.DoesNotContain(ZenPondClass.Obj.SelectedDecorationData, GameClass.Obj.GameData.ZenPondDecorationPlacements);
		Assert.True(PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_buyButton").gameObject.activeSelf);
	}

	[Fact]
	public void BuyingThePreviewWithEssencePlacesItAndTheServerTakesTheEssence()
	{
		PondTestHelper.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		ScreenZenPondClass pondScreen = OpenOwnPond(LILY_TID);
		// GetEssencePriceAsInt returns a nullable, and .Value throws if the lily has no essence
		// price.
		int price = ZenPondDecorationManagerClass.GetEssencePriceAsInt(LILY_TID).Value;
		int essence = gameData.EssenceCurrency;
		Assert.True(price > 0 && price <= essence, "The new player cannot afford the decoration.");

		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_buyButton"));
		// Buying asks for confirmation. After "Yes" the essence drops by the price, one lily is
		// owned and placed, and editing ends.
		GameHarness.ClickAlertButton("Yes");

		Assert.Equal(essence - price, gameData.EssenceCurrency);
		Assert.Equal(1, gameData.DecorationsOwned[LILY_TID]);
		Assert.Single(gameData.ZenPondDecorationPlacements);
		Assert.False(ZenPondTouchHandlerClass.IsEditing);
		// The session log must hold the "DCO|tid|price|essence" record. Once it is sent, the
		// server player is read under the World lock, since the server's state is shared with its
		// own thread.
		Assert.True(PondTestHelper.SessionsHold("DCO|" + LILY_TID + "|" + price + "|essence"));
		PondTestHelper.SendSessionsNow();
		lock (GameHarness.Server.World)
		{
			Assert.Equal(essence - price, PondTestHelper.ServerPlayer.Essence);
			Assert.Equal(1, PondTestHelper.ServerPlayer.DecorationsOwned[LILY_TID]);
		}

		// A refresh loads the server's counts over those of the loaded game, not beside them.
		GameController.Obj.screenNavigator.Pop();
		// Popping the pond is what sends the layout, and ServerLayout(1) waits until the server
		// holds one decoration.
		Assert.Single(ServerLayout(1));
		GameClass.Obj.RequestGameRefresh();
		// StartGameCount reaching 2 marks the second game load. Counts of 1 afterwards, not 2,
		// show the server's values replaced the local ones.
		Assert.True(GameHarness.RunUntil(() => GameHarness.StartGameCount == 2, 20f), "The refresh did not load.");
		Assert.Equal(1, gameData.DecorationsOwned[LILY_TID]);
		Assert.Equal(1, gameData.DecorationsPlaced[LILY_TID]);
	}

	[Fact]
	public void PlacedMovedAndRemovedDecorationsReachTheServerWhenThePondIsLeft()
	{
		PondTestHelper.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		// These calls make the player own one rock and one lily without buying, so confirming the
		// rock needs no purchase.
		gameData.IncrementDecorationOwned(ROCK_TID);
		gameData.IncrementDecorationOwned(LILY_TID);
		ScreenZenPondClass pondScreen = OpenOwnPond(ROCK_TID);
		// Confirming places the preview at the pond centre (0,0), where the next drag starts.
		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_confirmButton"));
		ZenPondDecorationDataClass rock = gameData.ZenPondDecorationPlacements[0];

		// A finger on the rock picks it up and drags it 100 pond units to the right.
		Drag(new Vector2(0f, 0f), new Vector2(100f, 0f));
		Assert.True(ZenPondTouchHandlerClass.IsEditing);
		Assert.Same(rock, ZenPondClass.Obj.SelectedDecorationData);
		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_confirmButton"));
		// Dragging 100 units to the right must move the rock's x to 100, to within one decimal
		// place.
		Assert.Equal(100f, rock.x, 1);

		GameController.Obj.screenNavigator.Pop();
		// The server is read only after leaving the pond, because leaving is when the layout is
		// sent.
		List<ZenPondDecorationDataClass> saved = ServerLayout(1);
		Assert.Single(saved);
		Assert.Equal(ROCK_TID, saved[0].tid);
		Assert.Equal(100f, saved[0].x, 1);

		// Opened again with the player's own uid, which is the player's own pond too.
		OpenOwnPond(null, gameData.PlayerProfile.Uid);
		// A drag that does not move selects the rock where it now lies, at (100,0), so the remove
		// button acts on it.
		Drag(new Vector2(100f, 0f), new Vector2(100f, 0f));
		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_removeDecorationButton"));
		Assert.Empty(gameData.ZenPondDecorationPlacements);
		GameController.Obj.screenNavigator.Pop();
		// ServerLayout(0) waits until the server's stored layout is empty.
		Assert.Empty(ServerLayout(0));
	}

	[Fact]
	public void AFriendsPondShowsTheFriendsDecorations()
	{
		PondTestHelper.StartGame();
		ZenPondDecorationDataClass lily = new ZenPondDecorationDataClass(LILY_TID);
		lily.x = -50f;
		lily.y = 20f;
		lily.scale = 1f;
		// The layout string is built in the format the server stores, and is read back at version
		// 1, as the server would hand out a friend's pond.
		string layout = ZenPondDecorationDataClass.MakeServerDataFromZenPondDecorations(new List<ZenPondDecorationDataClass> { lily });
		GameClass.Obj.GameData.SaveFriendData("friendWithAPond", "fb-friendWithAPond");

		// The friend's layout as the server keeps it, opened as a visit to their pond.
		List<ZenPondDecorationDataClass> decorations = ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(1, layout);
		ScreenZenPondClass pondScreen = GameController.Obj.GetScreen<ScreenZenPondClass>();
		// The friend's uid, no decoration to preview and the friend's decorations passed directly
		// make this a visit rather than the player's own pond.
		pondScreen.SetContext("friendWithAPond", null, decorations, null);
		GameController.Obj.screenNavigator.PushScreen(pondScreen);
		GameHarness.RunFor(1f);

		Assert.False(ScreenZenPondClass.IsInUserPond);
		ZenPondDecorationClass[] shown = ZenPondClass.Obj.GetComponentsInChildren<ZenPondDecorationClass>();
		Assert.Single(shown);
		Assert.Equal(LILY_TID, shown[0].Data.tid);
		Assert.Equal(-50f, shown[0].Data.x, 1);
		// The visit only shows the friend's decorations, and the player's own placements stay
		// empty.
		Assert.Empty(GameClass.Obj.GameData.ZenPondDecorationPlacements);
	}

	[Fact]
	public void TwoFingersPinchAndTurnTheSelectedDecorationOrSwipeItDownTheStack()
	{
		PondTestHelper.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		// Two rocks are owned. Each is confirmed at the centre, so the second overlaps the first.
		gameData.IncrementDecorationOwned(ROCK_TID);
		gameData.IncrementDecorationOwned(ROCK_TID);
		ScreenZenPondClass pondScreen = OpenOwnPond(ROCK_TID);
		RipplingButtonClass confirmButton = PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_confirmButton");
		PondTestHelper.Tap(confirmButton);
		// The pond is left and reopened between placements. The 0.5 s wait lets the pop finish
		// before the screen is pushed again.
		GameController.Obj.screenNavigator.Pop();
		GameHarness.RunFor(0.5f);
		OpenOwnPond(ROCK_TID);
		PondTestHelper.Tap(confirmButton);
		// Placements keep their order, so the first rock placed is the back one and the second is
		// the front one.
		ZenPondDecorationDataClass back = gameData.ZenPondDecorationPlacements[0];
		ZenPondDecorationDataClass front = gameData.ZenPondDecorationPlacements[1];

		// A finger on the two rocks picks the front one.
		Drag(Vector2.zero, Vector2.zero);
		Assert.Same(front, ZenPondClass.Obj.SelectedDecorationData);

		// Fingers closing in and turning a quarter shrink it to its smallest and turn it.
		TwoFingers(new Vector2(-50f, 0f), new Vector2(50f, 0f), new Vector2(0f, -20f), new Vector2(0f, 20f));
		Assert.Equal(0.7f, front.scale, 2);
		Assert.Equal(90f, front.rotationInDegrees, 0);
		Assert.Equal(1, front.z);

		// Fingers swiped down together put it under the rock it overlaps, which now comes first.
		TwoFingers(new Vector2(-50f, 0f), new Vector2(50f, 0f), new Vector2(-50f, -100f), new Vector2(50f, -100f));
		Assert.Equal(0, front.z);
		Assert.Equal(1, back.z);
		Assert.Equal(0.7f, front.scale, 2);
		PondTestHelper.Tap(confirmButton);
		// After confirming, a finger at the centre picks the rock now on top, which is the former
		// back one.
		Drag(Vector2.zero, Vector2.zero);
		Assert.Same(back, ZenPondClass.Obj.SelectedDecorationData);
	}

	[Fact]
	public void TheOwnPondFirstOpensWithTheShopAndCameraButtonsShowing()
	{
		PondTestHelper.StartGame();
		ScreenZenPondClass pondScreen = OpenOwnPond(null);

		Assert.True(PondTestHelper.FindInChildren<Button>(pondScreen, "_decorationShopButton").gameObject.activeSelf);
		Assert.True(PondTestHelper.FindInChildren<Button>(pondScreen, "_cameraButton").gameObject.activeSelf);
	}

	[Fact]
	public void ADecorationWithItsOwnPrefabPreviewsAndItsPurchaseEndsUnpaid()
	{
		PondTestHelper.StartGame();
		ScreenZenPondClass pondScreen = OpenOwnPond(LANTERN_TID);

		Assert.Equal(LANTERN_TID, ZenPondClass.Obj.SelectedDecorationData.tid);
		// The preview object is named "Lantern", which shows it came from the decoration's own
		// prefab.
		Assert.Equal("Lantern", ZenPondClass.Obj.SelectedDecoration.name);
		RipplingButtonClass buyButton = PondTestHelper.FindInChildren<RipplingButtonClass>(pondScreen, "_buyButton");
		Assert.True(buyButton.gameObject.activeSelf);

		PondTestHelper.Tap(buyButton);
		// The purchase is expected to end in the failure alert within 10 s, leaving the lantern
		// unowned and unplaced.
		Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlert("The purchase could not be completed") != null, 10f));
		Assert.False(GameClass.Obj.GameData.DecorationsOwned.ContainsKey(LANTERN_TID));
		Assert.Empty(GameClass.Obj.GameData.ZenPondDecorationPlacements);

		// Buy tapped again after the failed purchase waits for the purchase's success once.
		GameHarness.ClickAlertButton("OK");
		PondTestHelper.Tap(buyButton);
		// Reads the private static PurchaseSuccessEvent by reflection. A single entry after the
		// second tap shows that no handler from the failed attempt is left beside the new one.
		Delegate successHandlers = (Delegate)typeof(InAppPurchaseStore).GetField("PurchaseSuccessEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Assert.Single(successHandlers.GetInvocationList());
	}

	[Fact]
	public void ServerLayoutReadsBackToFrontAndAnotherVersionOrTornDataReadsAsAnEmptyPond()
	{
		ZenPondDecorationDataClass front = new ZenPondDecorationDataClass(LILY_TID);
		front.x = -40f;
		front.z = 1;
		ZenPondDecorationDataClass back = new ZenPondDecorationDataClass(ROCK_TID);
		back.y = 25f;
		string layout = ZenPondDecorationDataClass.MakeServerDataFromZenPondDecorations(new List<ZenPondDecorationDataClass> { front, back });

		// The decorations were written front first, but they read back ordered by z. The rock,
		// whose z was left unset, comes before the lily at z 1.
		List<ZenPondDecorationDataClass> read = ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(1, layout);
		Assert.Equal(new int[] { ROCK_TID, LILY_TID }, new int[] { read[0].tid, read[1].tid });
		Assert.Equal(25f, read[0].y);
		Assert.Equal(-40f, read[1].x);

		// A version other than 1, base64 of 13 bytes standing for torn data, and null all read as
		// an empty list rather than throwing.
		Assert.Empty(ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(2, layout));
		Assert.Empty(ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(1, Base64.encodeByteArray(new byte[13], true)));
		Assert.Empty(ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(1, null));
	}

	/// <summary>
	/// The player's own pond, as a shop row opens it: with a decoration to place, or none; by no uid,
	/// or by the player's own.
	/// </summary>
	private static ScreenZenPondClass OpenOwnPond(int? inTid, string inUid = null)
	{
		// SetContext(uid, tid, null, null) passes no decoration list, unlike a friend's visit, so
		// the player's own pond opens. RunFor(1f) lets the screen finish opening before the caller
		// acts.
		ScreenZenPondClass pondScreen = GameController.Obj.GetScreen<ScreenZenPondClass>();
		pondScreen.SetContext(inUid, inTid, null, null);
		GameController.Obj.screenNavigator.PushScreen(pondScreen);
		GameHarness.RunFor(1f);
		return pondScreen;
	}

	private static void Drag(Vector2 inFrom, Vector2 inTo)
	{
		// Each phase (began, moved, ended) gets its own 0.1 s of frames so the touch handler sees
		// them separately. The last call clears the touches so the next gesture starts from none.
		Vector2 from = PondToScreen(inFrom);
		Vector2 to = PondToScreen(inTo);
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		GameHarness.RunFor(0.1f);
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved });
		GameHarness.RunFor(0.1f);
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
		GameHarness.RunFor(0.1f);
		Input.SetTouches();
		GameHarness.RunFor(0.1f);
	}

	/// <summary>
	/// Two fingers down at the first two points, moved to the last two, then lifted.
	/// </summary>
	private static void TwoFingers(Vector2 inFrom1, Vector2 inFrom2, Vector2 inTo1, Vector2 inTo2)
	{
		// Unlike Drag, the fingers are never sent an Ended phase; clearing the touches is what
		// lifts them.
		Input.SetTouches(new Touch { position = PondToScreen(inFrom1), phase = TouchPhase.Began }, new Touch { position = PondToScreen(inFrom2), phase = TouchPhase.Began });
		GameHarness.RunFor(0.1f);
		Input.SetTouches(new Touch { position = PondToScreen(inTo1), phase = TouchPhase.Moved }, new Touch { position = PondToScreen(inTo2), phase = TouchPhase.Moved });
		GameHarness.RunFor(0.1f);
		Input.SetTouches();
		GameHarness.RunFor(0.1f);
	}

	/// <summary>
	/// The screen point of a pond point (InputEventHandlersClass.ScreenToPond the other way).
	/// </summary>
	private static Vector2 PondToScreen(Vector2 inPondPosition)
	{
		// Pixels per pond unit is the screen height over InternalHeight, and the pond origin is
		// the screen centre. For example, with a 1080-pixel-high screen and InternalHeight 540,
		// pond (100,0) maps to (width/2 + 200, 540).
		float pixelsPerUnit = (float)Screen.height / DeviceDetailsClass.Obj.InternalHeight;
		return new Vector2(inPondPosition.x * pixelsPerUnit + Screen.width * 0.5f, inPondPosition.y * pixelsPerUnit + Screen.height * 0.5f);
	}

	/// <summary>
	/// The server's layout once it holds inCount decorations, or as it is when that did not happen.
	/// </summary>
	private static List<ZenPondDecorationDataClass> ServerLayout(int inCount)
	{
		// Polls for up to 10 s, decoding ZenPondVersion and ZenPondData under the World lock.
		// RunUntil's result is ignored, so on a timeout the last layout read is returned and the
		// caller's assertion reports the mismatch.
		List<ZenPondDecorationDataClass> layout = null;
		GameHarness.RunUntil(() =>
		{
			lock (GameHarness.Server.World)
			{
				Player player = PondTestHelper.ServerPlayer;
				layout = ZenPondDecorationDataClass.MakeZenPondDecorationsFromServerData(player.ZenPondVersion, player.ZenPondData);
			}
			return layout.Count == inCount;
		}, 10f);
		return layout;
	}

	private static int[] RowTids(ScreenShopDecorationClass inShop)
	{
		List<int> tids = new List<int>();
		foreach (ListItemDecorationClass row in inShop.GetComponentsInChildren<ListItemDecorationClass>())
		{
			// A row's tid is the "index" field of its JSON data, and the list is sorted so callers
			// can compare without depending on row order.
			tids.Add(((ListItemDataDecorationClass)row.Data).JsonData["index"].AsInt);
		}
		tids.Sort();
		return tids.ToArray();
	}
}
