// Stands in for the Unity engine: a Java class on the Android device stand-in, with the statics the game reads
// (UnityPlayer.currentActivity, Settings.Secure, ClipData.newPlainText); any other call throws.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		private const string UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
		private const string SECURE_SETTINGS = "android.provider.Settings$Secure";
		private const string ANDROID_ID_SETTING = "android_id";

		public AndroidJavaClass(string inClassName) : base(inClassName, null)
		{
		}

		public FieldType GetStatic<FieldType>(string inFieldName)
		{
			object ret = null;
			if (ClassName == UNITY_PLAYER && inFieldName == "currentActivity")
				ret = new AndroidJavaObject(ACTIVITY, null);
			else if (ClassName == SECURE_SETTINGS && inFieldName == "ANDROID_ID")
				ret = ANDROID_ID_SETTING;
			else
				throw Unanswered(inFieldName);
			return (FieldType)ret;
		}

		public ReturnType CallStatic<ReturnType>(string inMethodName, params object[] inArgs)
		{
			object ret = null;
			if (ClassName == SECURE_SETTINGS && inMethodName == "getString" && inArgs.Length == 2 && IsA(inArgs[0], CONTENT_RESOLVER))
			{
				// Settings the device stand-in does not keep read as unset, as on Android.
				ret = ANDROID_ID_SETTING.Equals(inArgs[1]) ? AndroidDevice.AndroidId : null;
			}
			else if (ClassName == CLIP_DATA && inMethodName == "newPlainText" && inArgs.Length == 2)
			{
				ret = new AndroidJavaObject(CLIP_DATA, inArgs[1] == null ? null : inArgs[1].ToString());
			}
			else
			{
				throw Unanswered(inMethodName);
			}
			return (ReturnType)ret;
		}

		private static bool IsA(object inArg, string inClassName)
		{
			AndroidJavaObject javaObject = inArg as AndroidJavaObject;
			return javaObject != null && javaObject.ClassName == inClassName;
		}
	}
}
