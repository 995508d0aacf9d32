// Stands in for the Unity engine: form fields sent as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder _encoded = new StringBuilder();

		public void AddField(string inFieldName, string inValue, Encoding inEncoding)
		{
			if (_encoded.Length > 0)
				_encoded.Append('&');
			_encoded.Append(HttpUtility.UrlEncode(inFieldName, inEncoding));
			_encoded.Append('=');
			_encoded.Append(HttpUtility.UrlEncode(inValue ?? string.Empty, inEncoding));
		}

		/// <summary>
		/// The encoded body; empty when no field was added.
		/// </summary>
		public byte[] data
		{
			get { return Encoding.ASCII.GetBytes(_encoded.ToString()); }
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> formHeaders = new Dictionary<string, string>();
				formHeaders["Content-Type"] = "application/x-www-form-urlencoded";
				return formHeaders;
			}
		}
	}
}
