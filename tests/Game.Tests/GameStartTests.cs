/*
 * Each test builds a fresh game through GameHarness, which resets the engine and the game's
 * statics and then runs frames until GameClass.StartGame has run. The tests then check the start
 * path, a version gate that never lets the game start, a retry after a failed download, sprite
 * lookups in local and server bundles, error reporting followed by a refresh, pause handling and
 * the feedback prompt.
 */
using System;
using AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, the navigator and the alerts, through GameController as the first scene joins it.
/// </summary>
public class GameStartTests
{
	[Fact]
	public void StartReachesStartGameAndClearsTheLoadingScreen()
	{
		GameHarness.StartGame();

		Assert.True(GameClass.Obj.IsPondCreated);
		Assert.True(GameController.Obj.screenNavigator.IsInStack(GameController.Obj.GetScreen<ScreenMainMenuClass>()));
		// The loading screen can still be up when StartGame has run, so it is polled for up to 5 s
		// of game time rather than checked at once.
		Assert.True(GameHarness.RunUntil(() => ScreenLoadingClass.Obj == null, 5f), "The loading screen was not cleared.");
		Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("loadingScreen").IsValid());
	}

	[Fact]
	public void ClientOlderThanTheServerMinimumGetsAnUnclosableUpdateAlert()
	{
		// Version is static and would carry into later tests, so it is put back in the finally
		// block even when an assertion throws.
		string version = GameController.Version;
		GameController.Version = "0.9.0";
		try
		{
			// CreateGame rather than StartGame, since StartGame asserts that the game reaches
			// GameClass.StartGame and this game must not.
			GameHarness.CreateGame();
			Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlert("Google Play") != null, 10f), "No update alert.");

			// OK leaves the update alert open: the alert cannot be closed.
			GameHarness.ClickAlertButton("OK");
			Assert.NotNull(GameHarness.FindAlert("Google Play"));

			// Five more seconds of frames show that the start stays blocked, with StartGameCount
			// still 0.
			GameHarness.RunFor(5f);
			Assert.Equal(0, GameHarness.StartGameCount);
		}
		finally
		{
			GameController.Version = version;
		}
	}

	[Fact]
	public void FailedDataDownloadOffersRetryAndRetrySucceeds()
	{
		// ResetProcess clears Loc.OnLoadSuccess, so the hook can only be added after CreateGame.
		// Frames run only inside RunUntil, so adding it here still comes before any texts load.
		GameHarness.CreateGame();
		// The downloads start as soon as the texts have loaded: the server goes away just before.
		lib.locale.Loc.OnLoadSuccess += GameHarness.StopServer;

		Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlertButton("Retry") != null, 40f), "No retry alert.");
		Assert.Equal(0, GameHarness.StartGameCount);

		// The server must be listening again before Retry is clicked, or the retried requests fail
		// too.
		GameHarness.StartServerAgain();
		GameHarness.ClickAlertButton("Retry");
		// RunUntilStarted also taps OK on the purchase notice that a new player sees first.
		Assert.True(GameHarness.RunUntilStarted(40f), "Retry did not start the game.");
	}

	[Fact]
	public void SpritesComeFromALocalAndAServerAssetBundle()
	{
		GameHarness.StartGame();

		// One sprite comes from a local bundle and one from a server bundle; a name that is not in
		// the bundle gives null rather than throwing.
		Assert.NotNull(AssetBundleManager.LoadSprite(GameClass.ASSETS_ASSETBUNDLE_NAME, "pearls-smallHandful"));
		Assert.NotNull(AssetBundleManager.LoadSprite(ChallengeDisplayPanel.QUEST_ASSETBUNDLE_NAME, "ChallengeIcon_P1"));
		Assert.Null(AssetBundleManager.LoadSprite(GameClass.ASSETS_ASSETBUNDLE_NAME, "no-such-sprite"));

		// A server bundle asked for again, while it is loaded, answers with no bundle.
		bool answered = false;
		// answered turns true only for a null bundle, so a second copy of the bundle would leave
		// the wait below to time out.
		AssetBundleManager.LoadServerAssetBundle(ChallengeDisplayPanel.QUEST_ASSETBUNDLE_NAME, 1, (inName, inBundle, inOutcome, inError) => answered = inBundle == null);
		Assert.True(GameHarness.RunUntil(() => answered, 5f), "The second request was not answered.");
	}

	[Fact]
	public void NonSilentErrorReportsResetsAndRefreshesOnOk()
	{
		GameHarness.StartGame();
		// The uid is read before the error, because HandleError clears the game's pond fish and
		// the server's record is looked up by uid.
		string uid = GameClass.Obj.GameData.PlayerProfile.Uid;

		GameClass.HandleError("Test error");
		Assert.True(PondClass.Paused);
		Assert.Null(GameClass.Obj.GameData.CurrentPondFish);
		Assert.True(GameHarness.RunUntil(() => GameHarness.Server.World.GetPlayer(uid).ErrorReports.Exists(inReport => inReport.Contains("Test error")), 5f), "The error was not reported.");

		GameHarness.ClickAlertButton("OK");
		// StartGameCount counts from CreateGame, so 2 means the refresh ran StartGame a second
		// time.
		Assert.True(GameHarness.RunUntil(() => GameHarness.StartGameCount == 2, 20f), "The game was not refreshed.");
		Assert.False(AlertManager.IsWaitingForServer);
		Assert.NotNull(GameClass.Obj.GameData.CurrentPondFish);
	}

	[Fact]
	public void PausingSendsTheSessionThenStaysQuietUntilResumed()
	{
		GameHarness.StartGame();
		GeneticsClass fish = GameClass.Obj.GameData.CurrentPondFish;
		PondSessionClass session = fish.Session;
		GameServer.Player player = GameHarness.Server.World.PlayerOfDevice(GameClass.Obj.GameData.PlayerProfile.Uid);
		// The server's record is read under lock on World, as the record is shared with the
		// server.
		Func<int> sessionsReceived = () => { lock (GameHarness.Server.World) { return player.SessionsProcessed.Count; } };
		// A pause sends at most once per 10 s of game time.
		GameHarness.RunUntil(() => Time.time >= 10f, 15f);
		// Counted after the wait, so only a send caused by the pause is measured.
		int receivedBefore = sessionsReceived();

		GameController.Obj.OnApplicationPause(true);
		Assert.True(GameClass.Obj.Deactivated);
		Assert.False(AudioClass.SoundOn);
		Assert.True(GameHarness.RunUntil(() => sessionsReceived() > receivedBefore, 5f), "The paused game did not send its session.");
		Assert.True(session.IsCompleted);
		int receivedOnPause = sessionsReceived();
		GameHarness.RunFor(2f);
		// fish.Session is read again here: a session opened during the pause would replace the
		// completed one.
		Assert.True(fish.Session.IsCompleted, "A session was opened while paused.");
		Assert.Equal(receivedOnPause, sessionsReceived());

		GameController.Obj.OnApplicationPause(false);
		Assert.False(GameClass.Obj.Deactivated);
		// Resuming opens a new session, so the fish's current session is no longer completed.
		Assert.False(fish.Session.IsCompleted);
	}

	[Fact]
	public void FeedbackPromptAppearsWhenItsTimeHasCome()
	{
		GameHarness.StartGame();

		GameClass.Obj.CheckCanAskForPlayerFeedback();
		Assert.True(GameHarness.RunUntil(() => InfoPanelControllerClass.Obj.GetComponentInChildren<InfoPanelPlayerFeedbackClass>() != null, 20f), "No feedback prompt.");

		// Tapping the prompt opens an alert that offers Rate Us.
		InfoPanelControllerClass.Obj.GetComponentInChildren<InfoPanelPlayerFeedbackClass>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.NotNull(GameHarness.FindAlertButton("Rate Us"));
	}
}
