// Stands in for the Unity engine: what a UnityWebRequest received, as bytes and as text.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		private byte[] _data;

		/// <summary>
		/// Called on the engine loop when the request ends; the body is kept even for an HTTP error status.
		/// </summary>
		internal void Receive(byte[] inData)
		{
			_data = inData;
		}

		public byte[] data
		{
			get { return _data; }
		}

		public string text
		{
			get { return _data == null ? string.Empty : Encoding.UTF8.GetString(_data); }
		}
	}
}
