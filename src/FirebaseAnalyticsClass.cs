/*
 * The game's analytics wrapper. No analytics service is reached in this build; each event is
 * written to the log.
 */
using UnityEngine;

public static class FirebaseAnalyticsClass
{
	/// <summary>
	/// Sends the parameter as "name=value", so ("spend", "price", "5") logs "[Analytics] spend
	/// price=5".
	/// </summary>
	public static void LogCustomEvent(string inEventName, string inParameterName, string inParameterValue)
	{
		Log(inEventName, inParameterName + "=" + inParameterValue);
	}

	public static void LogCustomFTUE(string inEventName, float inValue)
	{
		Log(inEventName, "value=" + inValue);
	}

	/// <summary>
	/// With the default true the event is "tutorial_begin", otherwise "tutorial_complete"; it
	/// carries no parameters.
	/// </summary>
	public static void LogTutorial(bool inBegin = true)
	{
		Log(inBegin ? "tutorial_begin" : "tutorial_complete", string.Empty);
	}

	public static void LogEarnInGameCurrency(string inEventName, int inAmount)
	{
		Log(inEventName, "amount=" + inAmount);
	}

	public static void LogAchievement(string inAchievementName)
	{
		Log("unlock_achievement", "achievement_id=" + inAchievementName);
	}

	public static void LogException(string inMessage, bool inSilent)
	{
		// fatal is the opposite of inSilent, so a silent exception logs "fatal=False" before its
		// message.
		Log("exception", "fatal=" + !inSilent + " " + inMessage);
	}

	/// <summary>
	/// Every public method above ends here, with event name and parameters joined by one space.
	/// </summary>
	private static void Log(string inEventName, string inParameters)
	{
		Debug.Log("[Analytics] " + inEventName + " " + inParameters);
	}
}
