// Stands in for the Unity engine: a Java object on the Android device stand-in. Only the calls the game makes are
// answered (the activity, its content resolver, the clipboard); any other call throws.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal const string ACTIVITY = "com.unity3d.player.UnityPlayerActivity";
		internal const string CONTENT_RESOLVER = "android.content.ContentResolver";
		internal const string CLIPBOARD_MANAGER = "android.content.ClipboardManager";
		internal const string CLIP_DATA = "android.content.ClipData";

		private readonly string _className;
		private readonly string _text;

		/// <summary>
		/// inText is what the object holds, where it holds one (the text of a ClipData).
		/// </summary>
		internal AndroidJavaObject(string inClassName, string inText)
		{
			_className = inClassName;
			_text = inText;
		}

		internal string ClassName
		{
			get { return _className; }
		}

		public void Call(string inMethodName, params object[] inArgs)
		{
			if (_className == ACTIVITY && inMethodName == "runOnUiThread" && inArgs.Length == 1 && inArgs[0] is AndroidJavaRunnable)
			{
				// The device has no UI thread of its own: the work runs now, on the engine loop.
				((AndroidJavaRunnable)inArgs[0])();
				return;
			}
			if (_className == CLIPBOARD_MANAGER && inMethodName == "setPrimaryClip" && inArgs.Length == 1 && inArgs[0] is AndroidJavaObject && ((AndroidJavaObject)inArgs[0])._className == CLIP_DATA)
			{
				AndroidDevice.Clipboard = ((AndroidJavaObject)inArgs[0])._text;
				Debug.Log("Clipboard: " + AndroidDevice.Clipboard);
				return;
			}
			throw Unanswered(inMethodName);
		}

		public ReturnType Call<ReturnType>(string inMethodName, params object[] inArgs)
		{
			object ret = null;
			if (_className == ACTIVITY && inMethodName == "getContentResolver" && inArgs.Length == 0)
				ret = new AndroidJavaObject(CONTENT_RESOLVER, null);
			else if (_className == ACTIVITY && inMethodName == "getSystemService" && inArgs.Length == 1 && "clipboard".Equals(inArgs[0]))
				ret = new AndroidJavaObject(CLIPBOARD_MANAGER, null);
			else
				throw Unanswered(inMethodName);
			return (ReturnType)ret;
		}

		/// <summary>
		/// The device stand-in holds no Java reference to release.
		/// </summary>
		public void Dispose()
		{
		}

		internal Exception Unanswered(string inMemberName)
		{
			return new NotSupportedException("The Android device stand-in does not answer " + _className + "." + inMemberName);
		}
	}
}
