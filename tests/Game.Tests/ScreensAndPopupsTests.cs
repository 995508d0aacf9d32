/*
 * Starts the game and checks two UI paths against GameData. The inbox screen builds one row per
 * inbox item, in the inbox's order. The daily reward popup, shown at start for a new player,
 * credits the day's pearls when its Claim button is clicked, closes, and records a claim action in
 * the current session. FindButton picks a popup's button by its label text.
 */
using SimpleJSON;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Screens and popups of the game's own UI, through the game as the start joins it.
/// </summary>
public class ScreensAndPopupsTests
{
	[Fact]
	public void InboxScreenListsARowForEachInboxItem()
	{
		GameHarness.StartGame();
		InboxClass inbox = GameClass.Obj.GameData.Inbox;
		Assert.True(inbox.length > 0, "A new player has no inbox items.");

		GameController.Obj.screenNavigator.Push(typeof(ScreenInboxClass));
		GameHarness.RunFor(0.5f);

		ScreenInboxClass screen = GameController.Obj.GetScreen<ScreenInboxClass>();
		ListItemInboxItemClass[] rows = screen.GetComponentsInChildren<ListItemInboxItemClass>();
		Assert.Equal(inbox.length, rows.Length);
		for (int i = 0; i < rows.Length; i++)
		{
			// Assert.Same requires each row to hold the very inbox item object found at the same
			// index, not an equal copy.
			Assert.Same(inbox.ItemAt(i), ((ListItemDataInboxItemClass)rows[i].Data).InboxItem);
		}
	}

	[Fact]
	public void DailyRewardPopupGrantsTheDaysRewardOnClaim()
	{
		GameHarness.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		PopupDailyRewardsClass popup = GameController.Obj.GetPopup<PopupDailyRewardsClass>();
		Assert.True(popup.isActiveAndEnabled, "A new player's first day shows no daily reward.");

		// The reward is looked up under dailyReward plus the padded login-day count; when that key
		// returns null, the default reward is used.
		JSONNode reward = gameData.GetRewardsData("dailyReward" + lib.utils.Common.ZeroPad(gameData.NumberOfDaysWithAtLeastOneLogin, 2)) ?? gameData.GetRewardsData("dailyRewardDefault");
		int pearlsBefore = gameData.PremiumCurrency;
		RipplingButtonClass claimButton = FindButton(popup, "Claim");
		claimButton.onClick.Invoke();
		GameHarness.RunFor(1f);

		Assert.Equal(pearlsBefore + reward["pearls"].AsInt, gameData.PremiumCurrency);
		Assert.False(popup.isActiveAndEnabled);
		// The session action key joins CLAIM_DAILY_REWARD and the login-day count with a bar.
		Assert.True(gameData.CurrentSession.IsActionAlreadyAdded("CLAIM_DAILY_REWARD|" + gameData.NumberOfDaysWithAtLeastOneLogin));
	}

	private static RipplingButtonClass FindButton(PopupBaseClass inPopup, string inLabel)
	{
		foreach (RipplingButtonClass button in inPopup.GetComponentsInChildren<RipplingButtonClass>())
		{
			if (button.GetComponentInChildren<Text>().text == inLabel)
			{
				return button;
			}
		}
		// Assert.Fail throws, so the return below is never reached; it exists only because every
		// path must return a value.
		Assert.Fail("No button labelled " + inLabel + ".");
		return null;
	}
}
