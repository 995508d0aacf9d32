// Stands in for the Unity engine: a download done for real through HttpClient, or read from a local file for a path or
// file:// URL; a coroutine that yields it resumes once it is done.
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private bool _isDone;
		private string _error;
		private byte[] _bytes;
		private AssetBundle _assetBundle;

		public WWW(string inUrl)
		{
			WebTransfer.Start(inUrl, "GET", null, new Dictionary<string, string>(), OnTransferDone);
		}

		/// <summary>
		/// Runs on the engine loop. Unlike UnityWebRequest, the error for a status outside 2xx is just "404 Not Found".
		/// </summary>
		private void OnTransferDone(WebTransfer inTransfer)
		{
			_bytes = inTransfer.Data;
			_error = inTransfer.Error;
			if (_error != null && _error == inTransfer.StatusLine)
				_error = _error.Substring(_error.IndexOf(' ') + 1);
			_isDone = true;
		}

		public override bool keepWaiting
		{
			get { return !_isDone; }
		}

		public string error
		{
			get { return _error; }
		}

		/// <summary>
		/// The placeholder bundle read from the bytes; null before the download is done or after an error. The same bundle
		/// answers every time.
		/// </summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && _isDone && _error == null)
					_assetBundle = AssetBundle.LoadFromMemory(_bytes);
				return _assetBundle;
			}
		}
	}
}
