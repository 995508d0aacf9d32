/*
 * Exercises ServerInterfaceClass's message queue and GameClass's server handling against the
 * harness's game server. NewServerInterface builds an interface on a reset engine loop for a
 * freshly made player, and Run calls its FrameUpdate every frame as the game does, so queued
 * messages are sent and replies delivered. Some tests read the private _messageQueue by reflection
 * to check sequence ids or to fire a reply straight at the head message. Others point
 * GAME_SERVER_URL at a free loopback address to make sends fail, restoring the real URL in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the server jobs rest on: the message queue after a reset and after a failure, and
/// GameClass's handling of start and tick replies and of errors.
/// </summary>
public class ServerInterfaceRulesTests
{
	/// <summary>
	/// A server interface on a fresh engine, for a player the server stand-in knows.
	/// </summary>
	private static ServerInterfaceClass NewServerInterface(List<string> inOutput = null)
	{
		GameServerHost server = GameHarness.Server;
		EngineLoop.Reset();
		Player player;
		// The server world is locked while a player is added, as the error-report count below also
		// locks it while reading.
		lock (server.World)
		{
			// A GUID in the name keeps each new player distinct on a server shared by every test.
			player = server.World.NewPlayer("n" + Guid.NewGuid().ToString("N"));
		}
		// The output callback adds text only when a list was passed; with no list the
		// null-conditional call does nothing.
		ServerInterfaceClass serverPhp = new ServerInterfaceClass(null, (inText, inCategory) => inOutput?.Add(inText));
		serverPhp.SetPlayerInfo(player.Uid, "p1", "Android");
		return serverPhp;
	}

	/// <summary>
	/// Runs frames as GameClass.FrameUpdate would, pumping the queue each frame.
	/// </summary>
	private static bool Run(ServerInterfaceClass inServerPhp, Func<bool> inCondition, float inSeconds)
	{
		return GameHarness.RunUntil(() =>
		{
			inServerPhp.FrameUpdate();
			return inCondition();
		}, inSeconds);
	}

	[Fact]
	public void ReplyToAMessageDroppedByAResetReachesNoOne()
	{
		ServerInterfaceClass serverPhp = NewServerInterface();
		QueuedServerMessageClass dropped = serverPhp.GetServerFriendsData();
		int droppedReplies = 0;
		dropped.ServerResponseForQueuedMessage += delegate { droppedReplies++; };
		// One frame sends the message, so the reset below drops a message already in flight.
		serverPhp.FrameUpdate();
		serverPhp.ResetServerMessageQueue();
		QueuedServerMessageClass next = serverPhp.GetServerFriendsData();
		URLVariables reply = null;
		next.ServerResponseForQueuedMessage += (inSender, inArgs) => reply = inArgs.data;

		// The reset does not advance the sequence, so the next message carries the same checkSeq
		// as the dropped one.
		Assert.Equal(dropped.ScriptVars.checkSeq, next.ScriptVars.checkSeq);
		Assert.True(Run(serverPhp, () => reply != null, 10f));
		// A further second with a condition that is never true gives any late reply to the dropped
		// message time to arrive before the count is checked.
		Run(serverPhp, () => false, 1f);
		Assert.Equal(0, droppedReplies);
		Assert.Equal("ok", reply.getSingleValue("result"));

		// A removal from the empty queue leaves the next message numbered with the head id.
		ServerMessageQueueClass queue = (ServerMessageQueueClass)typeof(ServerInterfaceClass).GetField("_messageQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(serverPhp);
		Assert.True(queue.IsEmpty);
		queue.RemoveFirstQueuedMessage();
		Assert.Equal(queue.SequenceId, serverPhp.GetServerFriendsData().ScriptVars.checkSeq);
	}

	[Fact]
	public void FailedNormalMessageIsDroppedAndGuaranteedOneSentAgain()
	{
		string serverUrl = GameHarness.Server.PrefixUrl;
		List<string> output = new List<string>();
		ServerInterfaceClass serverPhp = NewServerInterface(output);
		bool normalAnswered = false;
		URLVariables guaranteedReply = null;
		try
		{
			// Both messages are queued while the URL points at a free loopback port, so their
			// sends fail; the finally restores the real URL even if the wait times out.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameHarness.FreeLoopbackUrl());
			serverPhp.GetServerFriendsData().ServerResponseForQueuedMessage += delegate { normalAnswered = true; };
			serverPhp.GetGameStartData().ServerResponseForQueuedMessage += (inSender, inArgs) => guaranteedReply = inArgs.data;
			Assert.True(Run(serverPhp, () => output.Exists(x => x.Contains("GetGameStartData.php failed")), 30f));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		}

		// With the URL restored, the guaranteed start-data message is sent again and answered,
		// while the normal friends message is dropped after its failure and never answered.
		Assert.True(Run(serverPhp, () => guaranteedReply != null, 20f));
		Assert.Equal("ok", guaranteedReply.getSingleValue("result"));
		Assert.False(normalAnswered);
	}

	[Fact]
	public void UnauthorisedStartDataStopsTheStartWithNoRetry()
	{
		// CreateGame begins the start without completing it, so StartGameCount stays at zero
		// unless the start data is accepted.
		GameHarness.CreateGame();
		ServerInterfaceClass serverPhp = GameClass.Obj.ServerPhp;
		Assert.True(GameHarness.RunUntil(() => serverPhp.DoesServerMessageQueueContainGetGameStartData(), 20f));
		ServerMessageQueueClass queue = (ServerMessageQueueClass)typeof(ServerInterfaceClass).GetField("_messageQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(serverPhp);

		// The ok_unauthorized reply is fired straight at the queued start-data message, so the
		// server's real answer is not needed.
		queue.FirstQueuedMessage.FireServerResponse(new URLVariables("result=ok_unauthorized"));
		// The long run gives any retry or start time to happen before the asserts check for the
		// alert, the missing Retry button and the unstarted game.
		GameHarness.RunFor(25f);

		Assert.NotNull(GameHarness.FindAlert("not authorised"));
		Assert.Null(GameHarness.FindAlertButton("Retry"));
		Assert.Equal(0, GameHarness.StartGameCount);
	}

	[Fact]
	public void TickReplyReanchorsAClockThatDrifted()
	{
		GameHarness.StartGame();
		GameClass game = GameClass.Obj;
		// Fifty one-second frames move the game's server time about fifty seconds, while
		// GameWorld.Now does not move with them, so the gap exceeds 45.
		for (int i = 0; i < 50; i++)
		{
			EngineLoop.RunFrame(1f);
		}
		Assert.True(game.ServerTimeNow - GameWorld.Now > 45);

		game.CommunicationsTickHandler();
		// The sent session queue empties once the tick's reply is handled; that reply brings the
		// game's server time back within two seconds of GameWorld.Now.
		Assert.True(GameHarness.RunUntil(() => game.GameData.SentSessionQueue.Count == 0, 10f));
		Assert.InRange(game.ServerTimeNow - GameWorld.Now, -2, 2);
	}

	[Fact]
	public void AtMostTenErrorReportsReachTheServerPerStart()
	{
		GameHarness.StartGame();
		Player player = GameHarness.Server.World.PlayerOfDevice(GameClass.Obj.GameData.PlayerProfile.Uid);

		Func<int> reports = () =>
		{
			lock (GameHarness.Server.World)
			{
				return player.ErrorReports.FindAll(x => x.StartsWith("rules test")).Count;
			}
		};

		// Twelve errors are reported, two more than the limit, so the final count shows the extra
		// reports were dropped.
		for (int i = 0; i < 12; i++)
		{
			GameClass.HandleError("rules test " + i, true);
		}
		Assert.True(GameHarness.RunUntil(() => reports() >= 10, 10f));
		// One more second after the tenth report arrives gives any eleventh or twelfth report time
		// to reach the server before the exact count is checked.
		GameHarness.RunFor(1f);
		Assert.Equal(10, reports());
	}
}
