/*
 * The game's Google Play Games wrapper, standing in for that SDK. Initialise signs in at once as a
 * stand-in player whose id is made from the device id and raises ServiceConnectedEvent;
 * achievement and leaderboard updates are logged as sent. Nothing leaves this machine.
 */
using System;
using lib.utils;
using UnityEngine;

public static class GameServicesClass
{
	/// <summary>
	/// Raised when the player signs in.
	/// </summary>
	public static event EventHandler ServiceConnectedEvent;

	public static bool Initialised { get; private set; }
	public static bool Authenticated { get; private set; }
	public static string Id { get; private set; }

	public static void Initialise(HandleErrorDelegate inHandleError)
	{
		Initialised = true;
		Id = "g" + PlatformInterfaceClass.DeviceId;
		Authenticated = true;
		Debug.Log("Game services: signed in as " + Id);
		if (ServiceConnectedEvent != null)
		{
			ServiceConnectedEvent(null, EventArgs.Empty);
		}
	}

	public static void UnlockAchievement(string inAchievementId)
	{
		Debug.Log("Game services: achievement " + inAchievementId + " unlocked, sent");
	}

	public static void UpdateAchievementProgress(string inAchievementId, float inProgress)
	{
		Debug.Log("Game services: achievement " + inAchievementId + " progress " + inProgress + ", sent");
	}

	public static void UpdateLeaderboardScore(string inLeaderboardId, float inScore)
	{
		Debug.Log("Game services: leaderboard " + inLeaderboardId + " score " + inScore + ", sent");
	}
}
