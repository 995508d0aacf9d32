// Starts the game for the pond and zen pond tests through the shared harness, with what they share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

public static class PondTestHelper
{
	/// <summary>
	/// A new game, run until GameClass.StartGame has run, with the pond and its fish in place.
	/// </summary>
	public static void StartGame()
	{
		GameHarness.StartGame();
		Assert.True(PondClass.Obj != null && PondClass.Obj.Fish != null, "The pond has no fish after the start.");
	}

	/// <summary>
	/// The server's record of the player of this game; use it inside lock (Server.World).
	/// </summary>
	public static Player ServerPlayer
	{
		get { return GameHarness.Server.World.GetPlayer(GameClass.Obj.GameData.PlayerProfile.Uid); }
	}

	/// <summary>
	/// Sends the queued sessions now, as the game does when it goes to the background, and waits for
	/// the server's reply to be handled.
	/// </summary>
	public static void SendSessionsNow()
	{
		QueuedServerMessageClass message = GameClass.Obj.CommunicationsTickHandler();
		Assert.NotNull(message);
		bool replied = false;
		message.ServerResponseForQueuedMessage += delegate (object inSender, ServerResponseEventArgs inArgs)
		{
			replied = true;
		};
		Assert.True(GameHarness.RunUntil(() => replied, 20f), "The server did not answer the tick.");
		GameHarness.RunFor(0.1f);
	}

	public static bool SessionsHold(string inAction)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		foreach (List<PondSessionClass> queue in new List<PondSessionClass>[] { gameData.SessionQueue, gameData.SentSessionQueue })
		{
			if (queue == null)
			{
				continue;
			}
			foreach (PondSessionClass session in queue)
			{
				if (session.IsActionAlreadyAdded(inAction))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static T FindInChildren<T>(Component inRoot, string inName) where T : Component
	{
		foreach (T component in inRoot.GetComponentsInChildren<T>(true))
		{
			if (component.name == inName)
			{
				return component;
			}
		}
		Assert.Fail("No " + typeof(T).Name + " named " + inName + " under " + inRoot.name + ".");
		return null;
	}

	/// <summary>
	/// Taps a rippling button and waits for its ripple to end.
	/// </summary>
	public static void Tap(Button inButton)
	{
		inButton.onClick.Invoke();
		GameHarness.RunFor(0.5f);
	}
}
