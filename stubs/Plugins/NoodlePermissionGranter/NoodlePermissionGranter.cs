// Stands in for the NoodlePermissionGranter plug-in (Android runtime permissions): every permission is granted.
using System;
using UnityEngine;

public static class NoodlePermissionGranter
{
	public enum NoodleAndroidPermission
	{
		WRITE_EXTERNAL_STORAGE
	}

	/// <summary>
	/// Called with the answer to GrantPermission.
	/// </summary>
	public static Action<bool> PermissionRequestCallback;

	public static bool IsPermissionGranted(NoodleAndroidPermission inPermission)
	{
		return true;
	}

	/// <summary>
	/// Answers on the engine loop that the permission is granted.
	/// </summary>
	public static void GrantPermission(NoodleAndroidPermission inPermission)
	{
		EngineLoop.Post(() =>
		{
			if (PermissionRequestCallback != null)
			{
				PermissionRequestCallback(true);
			}
		});
	}
}
