using UnityEngine;

namespace lib.utils
{
	/// <summary>
	/// Opens a web or store link in the device's browser. This device has no browser, so the link
	/// is written to the log.
	/// </summary>
	public static class OpenURL
	{
		public static void OpenURLScheme(string inUrl)
		{
			Debug.Log("OpenURL: " + inUrl);
		}
	}
}
