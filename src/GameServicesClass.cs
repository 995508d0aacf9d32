/*
 * The game's Google Play Games wrapper. The sign-in service is not reachable in this build, so the
 * player is never authenticated and nothing is sent to it.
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
		Debug.Log("Game services sign-in is not available");
	}

	public static void UnlockAchievement(string inAchievementId)
	{
		Debug.Log("Game services not signed in; achievement " + inAchievementId + " not sent");
	}

	public static void UpdateAchievementProgress(string inAchievementId, float inProgress)
	{
		Debug.Log("Game services not signed in; achievement " + inAchievementId + " progress not sent");
	}

	public static void UpdateLeaderboardScore(string inLeaderboardId, float inScore)
	{
		Debug.Log("Game services not signed in; leaderboard " + inLeaderboardId + " not sent");
	}
}
