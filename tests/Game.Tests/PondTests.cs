using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main pond, its eggs and gem crafting, through the game as the start joins it.
/// </summary>
public class PondTests
{
	[Fact]
	public void MatingWithTheServersPartnerEndsInANewEggAddedToTheList()
	{
		PondTestHelper.StartGame();
		PondClass pond = PondClass.Obj;

		// The server offers a partner after a minute of play, in the next communications tick.
		Assert.True(GameHarness.RunUntil(() => pond.PartnerFish != null, 150f), "No partner came to the pond.");
		PopupNewEggClass popup = GameController.Obj.GetPopup<PopupNewEggClass>();
		Assert.True(GameHarness.RunUntil(() => popup.isActiveAndEnabled, 90f), "The mating did not end in the new egg popup.");

		GameDataClass gameData = GameClass.Obj.GameData;
		EggDataClass egg = gameData.NewEgg;
		Assert.NotNull(egg);
		// The client's new egg and the egg launched in the pond share one id.
		Assert.Equal(egg.Egid, pond.Egg.Id);
		lock (GameHarness.Server.World)
		{
			// The server's first stored egg must carry the same egid.
			Assert.Equal(egg.Egid, (int)PondTestHelper.ServerPlayer.Eggs[0]["egid"]);
		}

		GameHarness.RunFor(1f);
		// Tap waits 0.5 s for the ripple to end before the button's effect is checked.
		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(popup, "_addToEggListButton"));

		Assert.Contains(egg, gameData.EggList);
		Assert.Null(gameData.NewEgg);
		Assert.Null(pond.Egg);
		// The incubating egg gets its ready notification.
		Assert.Contains(EtceteraAndroid.ScheduledNotifications, inNote => inNote.secondsFromNow > 0 && System.Math.Abs(inNote.secondsFromNow - egg.ClientSecondsRemainingUntilHatch) <= 1);
	}

	[Fact]
	public void HatchNowSpendsPearlsAndTheServersFishHatchesInThePond()
	{
		PondTestHelper.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		// false means the egg is created now, so it is still incubating and hatching it now has a
		// cost.
		PopupNewEggClass popup = OfferNewEgg(false);
		EggDataClass egg = gameData.NewEgg;
		int cost = egg.HatchNowCost;
		int pearls = gameData.PremiumCurrency;
		int fishCount = gameData.FishList.Count;
		// Starts at -1 because a pattern index can be 0, and the wait below tests for hatched >=
		// 0.
		int hatched = -1;
		PondClass.OnEggHatched += delegate (int inPattern)
		{
			hatched = inPattern;
		};

		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(popup, "_hatchNowButton"));
		// Hatch now asks for confirmation in an alert.
		GameHarness.ClickAlertButton("Yes");

		Assert.True(cost > 0);
		Assert.Equal(pearls - cost, gameData.PremiumCurrency);
		// The action string is the egg id and then the cost, joined by bars: egid 5 at a cost of 3
		// gives "HATCH_NOW|5|3".
		Assert.True(PondTestHelper.SessionsHold("HATCH_NOW|" + egg.Egid + "|" + cost));
		Assert.True(GameHarness.RunUntil(() => hatched >= 0, 20f), "No koi hatched from the egg.");
		Assert.Equal(fishCount + 1, gameData.FishList.Count);
		// The hatched fish is appended, so it sits at the old count's index.
		Assert.Equal(hatched, gameData.FishList[fishCount].SkinPatternIndex);
		Assert.Null(PondClass.Obj.Egg);
		lock (GameHarness.Server.World)
		{
			Assert.Empty(PondTestHelper.ServerPlayer.Eggs);
		}
	}

	[Fact]
	public void HatchNowWithEveryKoiSlotFullIsRefusedAndCostsNoPearls()
	{
		PondTestHelper.StartGame();
		PopupNewEggClass popup = OfferNewEgg(false);
		Player player = PondTestHelper.ServerPlayer;
		int pearls;
		lock (GameHarness.Server.World)
		{
			// With the slots equal to the fish count there is no free slot, so the server refuses
			// the hatch. This is set under the lock, before the tap.
			player.FishSlots = player.FishList.Count;
			pearls = player.Pearls;
		}

		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(popup, "_hatchNowButton"));
		GameHarness.ClickAlertButton("Yes");

		// The client reports the refusal as an error with "no fish data", so the wait ends once
		// the reply has been handled.
		Assert.True(GameHarness.RunUntil(() => { lock (GameHarness.Server.World) { return player.ErrorReports.Exists(x => x.Contains("no fish data")); } }, 20f), "The client did not read the refusal.");
		lock (GameHarness.Server.World)
		{
			Assert.Equal(pearls, player.Pearls);
			// The refused hatch leaves the one egg that OfferNewEgg stored.
			Assert.Single(player.Eggs);
		}
	}

	[Fact]
	public void ReleasingTheNewEggTellsTheServerToDropIt()
	{
		PondTestHelper.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		PopupNewEggClass popup = OfferNewEgg(false);
		// The egid is read before the release clears NewEgg.
		int egid = gameData.NewEgg.Egid;

		PondTestHelper.Tap(PondTestHelper.FindInChildren<RipplingButtonClass>(popup, "_releaseEggButton"));
		GameHarness.ClickAlertButton("Yes");

		Assert.Null(gameData.NewEgg);
		Assert.Null(PondClass.Obj.Egg);
		Assert.Empty(gameData.EggList);
		Assert.True(PondTestHelper.SessionsHold("NUKE_EGG|" + egid));
		// NUKE_EGG is only queued until it is sent, so the sessions are flushed before the
		// server's record is checked.
		PondTestHelper.SendSessionsNow();
		lock (GameHarness.Server.World)
		{
			Assert.Empty(PondTestHelper.ServerPlayer.Eggs);
		}
	}

	/// <summary>
	/// An egg the server has just laid for the player's fish, launched in the pond as a mating ends,
	/// which opens the new egg popup.
	/// </summary>
	private static PopupNewEggClass OfferNewEgg(bool inReady)
	{
		EggDataClass egg;
		lock (GameHarness.Server.World)
		{
			Player player = PondTestHelper.ServerPlayer;
			JsonObject serverEgg = new JsonObject();
			// The egid comes from the player's counter, which is then moved on, so the next
			// offered egg gets a new id.
			serverEgg["egid"] = player.NextEgid++;
			serverEgg["triggerFishData"] = Fish.Genetics(player.FishList[0]);
			serverEgg["partnerData"] = Fish.Genetics(player.FishList[0]);
			// inReady backdates the egg by the full incubation time, so it is ready at once.
			serverEgg["created"] = GameClass.Obj.ServerTimeNow - (inReady ? EggDataClass.IncubationSeconds : 0);
			player.Eggs.Add(serverEgg);
			// The client egg is built from the values read back from the JSON, so it matches the
			// server's egg exactly.
			egg = new EggDataClass((int)serverEgg["egid"], (string)serverEgg["triggerFishData"], (string)serverEgg["partnerData"], (int)serverEgg["created"]);
		}
		GameClass.Obj.GameData.NewEgg = egg;
		EggClass pondEgg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
		pondEgg.Initialise(egg, EggClass.EggMode.INCUBATING);
		pondEgg.LaunchNewEgg(PondClass.Obj);
		PopupNewEggClass popup = GameController.Obj.GetPopup<PopupNewEggClass>();
		Assert.True(GameHarness.RunUntil(() => popup.isActiveAndEnabled, 5f), "The launched egg was not offered.");
		// Waits a further second after the popup opens, before its buttons are tapped.
		GameHarness.RunFor(1f);
		return popup;
	}

	[Fact]
	public void CraftedGemFillsThePortalRowOfTheOpenPopupAndARowLackingItemsIsRefused()
	{
		PondTestHelper.StartGame();
		PondClass.Paused = true;
		GemProgressDataClass gems = PondClass.Obj.Fish.Genetics.Gems;
		EatPreyForRow(gems, 0);

		PopupLevelUnlockClass popup = GameController.Obj.GetPopup<PopupLevelUnlockClass>();
		popup.Show();
		GameHarness.RunFor(1f);
		// Two rows show: row 0, whose prey were just eaten, and the portal row, index 1.
		Assert.Equal(2, popup.GetComponentsInChildren<CraftPanelClass>().Length);
		CraftPanelClass row0 = CraftRow(popup, 0);
		CraftPanelClass portalRow = CraftRow(popup, 1);
		Assert.Equal("3/3", row0.Count01.text);

		// The portal row still lacks its gem.
		portalRow.CraftButton.onClick.Invoke();
		GameHarness.RunFor(0.5f);
		Assert.NotNull(GameHarness.FindAlert("You need to craft more gems"));
		GameHarness.ClickAlertButton("OK");
		Assert.False(PondTestHelper.SessionsHold("CRAFT|1"));

		row0.CraftButton.onClick.Invoke();
		GameHarness.RunFor(2f);

		Assert.True(PondTestHelper.SessionsHold("CRAFT|0"));
		// Crafting row 0 spends all its prey, so both counts fall from 3/3 to 0/3, and the gem it
		// makes fills the portal row's second item, 1/1.
		Assert.Equal("0/3", row0.Count01.text);
		Assert.Equal("0/3", row0.Count02.text);
		Assert.Equal("1/1", portalRow.Count02.text);
		// Scale above 1 within a second shows that the portal row's craft button has begun to
		// pulse.
		Assert.True(GameHarness.RunUntil(() => portalRow.CraftButton.transform.localScale.x > 1f, 1f), "Activate does not pulse.");
	}

	[Fact]
	public void GemProgressSurvivesSavingAndLoadingTheFishGenetics()
	{
		PondTestHelper.StartGame();
		PondClass.Paused = true;
		GeneticsClass genetics = PondClass.Obj.Fish.Genetics;
		EatPreyForRow(genetics.Gems, 0);
		genetics.Gems.row3_CraftGem(0);

		// A round trip through the genetics string must keep the gem progress.
		GeneticsClass loaded = GeneticsClass.MakeFromString(genetics.ToString());

		Assert.Equal(genetics.Gems.ToString(), loaded.Gems.ToString());
		// Crafting emptied row 0 and put its gem into row 1.
		Assert.Equal(0, loaded.Gems.row3_ItemCollectedForRow(0, true));
		Assert.Equal(1, loaded.Gems.row3_ItemCollectedForRow(1, true));
	}

	/// <summary>
	/// The fish eats every prey the row asks for.
	/// </summary>
	private static void EatPreyForRow(GemProgressDataClass inGems, int inRow)
	{
		// Rows with a second item are filled for both items; first picks which item is read.
		bool[] items = inGems.row3_RowHasSecond(inRow) ? new bool[] { true, false } : new bool[] { true };
		foreach (bool first in items)
		{
			Assert.Equal(GemItemType.prey, inGems.row3_ItemTypeForRow(inRow, first));
			// The loop starts at the count already collected, so only the missing prey are eaten:
			// 1 of 3 collected means 2 more.
			for (int i = inGems.row3_ItemCollectedForRow(inRow, first); i < inGems.row3_ItemCountForRow(inRow, first); i++)
			{
				PondClass.Obj.PreyEaten(inGems.row3_ItemIDForRow(inRow, first));
			}
		}
	}

	/// <summary>
	/// The row is found by its Index and not by its place among the children.
	/// </summary>
	private static CraftPanelClass CraftRow(PopupLevelUnlockClass inPopup, int inIndex)
	{
		foreach (CraftPanelClass row in inPopup.GetComponentsInChildren<CraftPanelClass>())
		{
			if (row.Index == inIndex)
			{
				return row;
			}
		}
		Assert.Fail("The popup shows no row " + inIndex + ".");
		return null;
	}
}
