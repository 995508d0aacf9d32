/*
 * Runs the server interface's main jobs against the harness's game server and checks their
 * effects: the connect reply's server version, a new player's start data copied into GameData, a
 * session action sent by CommunicationsTickHandler and applied on both sides, a French language
 * file read through the download cache, and an unreachable server reported as offline with a Retry
 * alert. Environment variables set by a test are cleared or restored in finally.
 */
using System;
using GameServer;
using lib.locale;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The server interface's jobs against the server stand-in: connect, start data, a session action
/// sent by a tick, a language file through the download cache, and an offline server.
/// </summary>
public class ServerInterfaceTests
{
	[Fact]
	public void ConnectReplyReachesItsCallback()
	{
		GameServerHost server = GameHarness.Server;
		EngineLoop.Reset();
		ServerInterfaceClass serverPhp = new ServerInterfaceClass(null, null);
		JSONNode json = null;
		// The callback parses the downloaded connect reply, so the assert below compares the
		// interface's ServerVersion with the same reply's serverVersion field.
		serverPhp.Initialise(inLoader => json = JSON.Parse(inLoader.www.downloadHandler.text));

		Assert.True(GameHarness.RunUntil(() => json != null, 10f));
		Assert.Equal(json["serverVersion"].AsInt, serverPhp.ServerVersion);
	}

	[Fact]
	public void NewPlayerStartDataIsLoadedIntoGameData()
	{
		GameHarness.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		Player player = GameHarness.Server.World.PlayerOfDevice(gameData.PlayerProfile.Uid);

		Assert.Equal(player.Pearls, gameData.PremiumCurrency);
		Assert.Equal(player.Essence, gameData.EssenceCurrency);
		// A new player's start data holds exactly one fish, and it is the pond's current fish with
		// fid 1.
		Assert.Single(gameData.FishList);
		Assert.Equal(1, gameData.CurrentPondFish.Fid);
		Assert.Equal(player.Inbox.Count, gameData.Inbox.length);
	}

	[Fact]
	public void SessionActionIsSentByATickAndItsReplyApplied()
	{
		GameHarness.StartGame();
		GameDataClass gameData = GameClass.Obj.GameData;
		Player player = GameHarness.Server.World.PlayerOfDevice(gameData.PlayerProfile.Uid);
		int pearlsBefore = gameData.PremiumCurrency;
		InboxItemClass pearlsGift = null;
		// The loop keeps overwriting the found item, so the last pearls item in the inbox is the
		// one claimed.
		for (int i = 0; i < gameData.Inbox.length; i++)
		{
			if (gameData.Inbox.ItemAt(i).Type == InboxItemClass.ItemType.pearls)
			{
				pearlsGift = gameData.Inbox.ItemAt(i);
			}
		}

		gameData.CurrentSession.AddAction("CLAIM_INBOX_ITEM|" + pearlsGift);
		QueuedServerMessageClass tick = GameClass.Obj.CommunicationsTickHandler();
		// The tick returns the message it queued; a positive creation time shows it was stamped
		// when queued.
		Assert.True(tick.CreationTime > 0);

		Assert.True(GameHarness.RunUntil(() => gameData.SentSessionQueue.Count == 0, 10f));
		// The claim is credited on the client and matches the server's pearls, and the server
		// inbox no longer holds a pearls item.
		Assert.Equal(pearlsBefore + pearlsGift.Value, gameData.PremiumCurrency);
		Assert.Equal(player.Pearls, gameData.PremiumCurrency);
		Assert.DoesNotContain(player.Inbox, x => x.Type == "pearls");
	}

	[Fact]
	public void GameStartedInFrenchReadsTheFrenchLanguageFileThroughTheCache()
	{
		// The language is set before CreateGame so the game starts in French; the finally clears
		// it for later tests.
		Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "French");
		try
		{
			GameHarness.CreateGame();
			// The French in-app purchase notice appears during start and must be dismissed with OK
			// before the start completes.
			Assert.True(GameHarness.RunUntil(() => GameHarness.FindAlert("Achats intégrés") != null, 60f), "No French in-app purchase notice.");
			GameHarness.ClickAlertButton("OK");
			Assert.True(GameHarness.RunUntil(() => GameHarness.StartGameCount > 0, 20f));

			Assert.Equal("Réessayer", Loc.T("Retry", "IDS_RETRY"));
			// The French language file is found in the download cache under its server file name.
			Assert.NotNull(NORRATRACache.ReadFromNORRATRACache("server_file_Carpe_fr.xml"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
		}
	}

	[Fact]
	public void FailedConnectIsReportedAsOffline()
	{
		string serverUrl = GameHarness.Server.PrefixUrl;
		bool failureRaised = false;
		EventHandler failed = delegate { failureRaised = true; };
		try
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameHarness.FreeLoopbackUrl());
			// The handler is attached before CreateGame so a failure during start is not missed;
			// the event is static, so the finally detaches it to keep it from firing in later
			// tests.
			GameClass.ServerInitialiseFailedEvent += failed;
			GameHarness.CreateGame();

			Assert.True(GameHarness.RunUntil(() => failureRaised, 30f));
			Assert.True(GameClass.Obj.ServerIsOffline);
			Assert.NotNull(GameHarness.FindAlertButton(Loc.T("Retry", "IDS_RETRY")));
		}
		finally
		{
			GameClass.ServerInitialiseFailedEvent -= failed;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		}
	}
}
