// Stands in for the Unity engine: the running player, played as a release build on an Android phone.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string _dataFolder;

		/// <summary>
		/// The stand-in's own folder: UNITY_DATA_DIR when set, else koi-pond-unity-data under the system temp folder.
		/// PlayerPrefs, the device id and the data paths live here.
		/// </summary>
		internal static string DataFolder
		{
			get
			{
				if (_dataFolder == null)
				{
					string folder = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
					if (string.IsNullOrEmpty(folder))
						folder = Path.Combine(Path.GetTempPath(), "koi-pond-unity-data");
					_dataFolder = Path.GetFullPath(folder);
				}
				// Made again if a test removed it.
				Directory.CreateDirectory(_dataFolder);
				return _dataFolder;
			}
		}

		/// <summary>
		/// For EngineLoop.Reset: re-reads UNITY_DATA_DIR.
		/// </summary>
		internal static void ResetStandIn()
		{
			_dataFolder = null;
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isMobilePlatform
		{
			get { return true; }
		}

		public static bool isConsolePlatform
		{
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string absoluteURL
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// The phone's language: UNITY_SYSTEM_LANGUAGE (a SystemLanguage name such as French) when set, else English.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), out language) ? language : SystemLanguage.English;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static string persistentDataPath
		{
			get { return SubFolder("files"); }
		}

		/// <summary>
		/// StreamingAssets beside the running program, else player/StreamingAssets under the current directory.
		/// </summary>
		public static string streamingAssetsPath
		{
			get
			{
				string besideProgram = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
				if (Directory.Exists(besideProgram))
					return besideProgram;
				return Path.Combine(Directory.GetCurrentDirectory(), "player", "StreamingAssets");
			}
		}

		private static string SubFolder(string inName)
		{
			string folder = Path.Combine(DataFolder, inName);
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
