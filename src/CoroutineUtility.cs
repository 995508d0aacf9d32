using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on one hidden object kept across scene loads, so they go on whatever happens to
/// the object that started them.
/// </summary>
public static class CoroutineUtility
{
	private static EasyMonoBehaviour _host;

	private static MonoBehaviour Host
	{
		get
		{
			if (_host == null)
			{
				GameObject hostObject = new GameObject("CoroutineUtility");
				UnityEngine.Object.DontDestroyOnLoad(hostObject);
				_host = hostObject.AddComponent<EasyMonoBehaviour>();
			}
			return _host;
		}
	}

	/// <summary>
	/// Calls inCallback after inSeconds of game time; the returned routine can be passed to
	/// StopPreviousCoroutine to cancel the call.
	/// </summary>
	public static IEnumerator DelayCall(float inSeconds, Action inCallback)
	{
		IEnumerator routine = DelayCallRoutine(inSeconds, inCallback);
		Host.StartCoroutine(routine);
		return routine;
	}

	private static IEnumerator DelayCallRoutine(float inSeconds, Action inCallback)
	{
		yield return new WaitForSeconds(inSeconds);
		inCallback();
	}

	public static Coroutine StartCoroutineImmediate(IEnumerator inRoutine)
	{
		return Host.StartCoroutine(inRoutine);
	}

	public static void StopPreviousCoroutine(IEnumerator inRoutine)
	{
		if (inRoutine != null)
		{
			Host.StopCoroutine(inRoutine);
		}
	}
}
