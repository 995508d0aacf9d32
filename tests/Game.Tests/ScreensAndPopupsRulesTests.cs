using Xunit;

/// <summary>
/// The rules the navigator and the alerts rest on, through the game as the start joins it.
/// </summary>
public class ScreensAndPopupsRulesTests
{
	[Fact]
	public void NavigatorRewritesTheStackKeepsItsLastScreenOnBackAndUncoversUnderAPopup()
	{
		GameHarness.StartGame();
		ScreenNavigator navigator = GameController.Obj.screenNavigator;
		ScreenMainMenuClass mainMenu = GameController.Obj.GetScreen<ScreenMainMenuClass>();
		ScreenShopClass shop = GameController.Obj.GetScreen<ScreenShopClass>();
		ScreenEggsClass eggs = GameController.Obj.GetScreen<ScreenEggsClass>();
		navigator.RewriteStack(typeof(ScreenMainMenuClass));

		// Back on the only screen of the stack leaves it there.
		mainMenu.BackButtonTriggeredHandler();
		Settle(navigator);
		Assert.Same(mainMenu, navigator.activeScreen);
		Assert.True(mainMenu.isActiveAndEnabled);

		// A rewrite shows its top screen only; a screen it leaves out is gone from the stack.
		navigator.Push(typeof(ScreenEggsClass));
		Settle(navigator);
		navigator.RewriteStack(typeof(ScreenMainMenuClass), typeof(ScreenShopClass));
		Settle(navigator);
		Assert.Same(shop, navigator.activeScreen);
		Assert.True(navigator.IsInStack(mainMenu));
		Assert.False(navigator.IsInStack(eggs));
		Assert.True(shop.isActiveAndEnabled);
		Assert.False(mainMenu.isActiveAndEnabled);
		Assert.False(eggs.isActiveAndEnabled);

		// A popup opens over the screen; taking the screen from under it uncovers the one below.
		PopupSupportClass popup = GameController.Obj.GetPopup<PopupSupportClass>();
		popup.Show();
		Settle(navigator);
		Assert.True(shop.isActiveAndEnabled && popup.isActiveAndEnabled);
		navigator.Remove(shop);
		Settle(navigator);
		Assert.Same(popup, navigator.activeScreen);
		Assert.False(shop.isActiveAndEnabled);
		Assert.True(mainMenu.isActiveAndEnabled);

		// Back on a popup closes it.
		popup.BackButtonTriggeredHandler();
		Settle(navigator);
		Assert.Same(mainMenu, navigator.activeScreen);
		Assert.False(popup.isActiveAndEnabled);
	}

	[Fact]
	public void ANewWaitingAlertReplacesTheOldOneAndOnlyItsTimeoutRuns()
	{
		GameHarness.StartGame();
		int firstTimeouts = 0;
		int secondTimeouts = 0;

		AlertManager.ShowWaitingForServerAlert("First wait", () => firstTimeouts++, 1f);
		AlertManager.ShowWaitingForServerAlert("Second wait", () => secondTimeouts++, 2f);
		GameHarness.RunFor(0.1f);
		Assert.Null(GameHarness.FindAlert("First wait"));
		Assert.NotNull(GameHarness.FindAlert("Second wait"));

		GameHarness.RunFor(1.4f);
		Assert.Equal(0, firstTimeouts);
		Assert.True(AlertManager.IsWaitingForServer);

		GameHarness.RunFor(1f);
		Assert.Equal(0, firstTimeouts);
		Assert.Equal(1, secondTimeouts);
		Assert.False(AlertManager.IsWaitingForServer);
		Assert.Null(GameHarness.FindAlert("Second wait"));

		// A hidden waiting alert's timeout never runs.
		AlertManager.ShowWaitingForServerAlert("Third wait", () => secondTimeouts++, 1f);
		AlertManager.HideWaitingForServerAlert();
		GameHarness.RunFor(1.5f);
		Assert.Equal(1, secondTimeouts);
	}

	private static void Settle(ScreenNavigator inNavigator)
	{
		Assert.True(GameHarness.RunUntil(() => !inNavigator.IsInTransition, 2f));
	}
}
