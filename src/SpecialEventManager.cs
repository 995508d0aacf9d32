using UnityEngine;

/// <summary>
/// Remembers the special event the server says is running (the start data's "event" value).
/// </summary>
public static class SpecialEventManager
{
	private static string _currentEvent;

	public static void SetEvent(string inEventType)
	{
		_currentEvent = inEventType;
		Debug.Log("Special event: " + _currentEvent);
	}
}
