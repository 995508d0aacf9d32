// Stands in for the Unity engine: the Android device behind AndroidJavaClass/AndroidJavaObject (its ANDROID_ID and clipboard).
using System.IO;

namespace UnityEngine
{
	internal static class AndroidDevice
	{
		private const string ANDROID_ID_FILE = "android_id";

		private static readonly object _lock = new object();

		/// <summary>
		/// What the game last put on the clipboard.
		/// </summary>
		internal static string Clipboard;

		/// <summary>
		/// 16 hex digits, made on first use and kept in the stand-in's data folder, as a device keeps its id.
		/// </summary>
		internal static string AndroidId
		{
			get
			{
				lock (_lock)
				{
					string path = Path.Combine(Application.DataFolder, ANDROID_ID_FILE);
					if (File.Exists(path))
						return File.ReadAllText(path).Trim();

					byte[] bits = System.Security.Cryptography.RandomNumberGenerator.GetBytes(8);
					string id = System.Convert.ToHexString(bits).ToLowerInvariant();
					File.WriteAllText(path, id);
					return id;
				}
			}
		}
	}
}
