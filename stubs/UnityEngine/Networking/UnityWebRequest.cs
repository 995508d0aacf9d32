// Stands in for the Unity engine: an HTTP request (or a local file read) done for real through HttpClient. The result
// becomes visible on the engine loop; a status outside 2xx counts as an error ("HTTP/1.1 404 Not Found").
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		private readonly string _url;
		private readonly string _method;
		private byte[] _body;
		private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly DownloadHandler _downloadHandler;

		private WebTransfer _transfer;
		private UnityWebRequestAsyncOperation _operation;
		private bool _isDone;
		private string _error;
		private long _responseCode;
		private Dictionary<string, string> _responseHeaders;
		private bool _disposed;

		private UnityWebRequest(string inUrl, string inMethod, DownloadHandler inDownloadHandler)
		{
			_url = inUrl;
			_method = inMethod;
			_downloadHandler = inDownloadHandler;
		}

		public static UnityWebRequest Get(string inUrl)
		{
			return new UnityWebRequest(inUrl, "GET", new DownloadHandlerBuffer());
		}

		/// <summary>
		/// Sends the form's fields form-url-encoded, with the form's own headers.
		/// </summary>
		public static UnityWebRequest Post(string inUrl, WWWForm inForm)
		{
			UnityWebRequest request = new UnityWebRequest(inUrl, "POST", new DownloadHandlerBuffer());
			request._body = inForm.data;
			foreach (KeyValuePair<string, string> header in inForm.headers)
				request._requestHeaders[header.Key] = header.Value;
			return request;
		}

		public static UnityWebRequest GetTexture(string inUrl)
		{
			return new UnityWebRequest(inUrl, "GET", new DownloadHandlerTexture(true));
		}

		public DownloadHandler downloadHandler
		{
			get { return _downloadHandler; }
		}

		public UnityWebRequestAsyncOperation Send()
		{
			if (_disposed)
				throw new ObjectDisposedException("UnityWebRequest");
			if (_operation != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");

			_operation = new UnityWebRequestAsyncOperation();
			_transfer = WebTransfer.Start(_url, _method, _body, _requestHeaders, OnTransferDone);
			return _operation;
		}

		/// <summary>
		/// Runs on the engine loop; a request disposed meanwhile ignores what arrives.
		/// </summary>
		private void OnTransferDone(WebTransfer inTransfer)
		{
			if (_disposed)
				return;

			_responseCode = inTransfer.ResponseCode;
			_responseHeaders = inTransfer.Headers;
			_error = inTransfer.Error;
			if (inTransfer.Data != null)
				_downloadHandler.Receive(inTransfer.Data);
			_isDone = true;
			_operation.SetDone();
		}

		public bool isDone
		{
			get { return _isDone; }
		}

		/// <summary>
		/// True for a failed transfer and for a status outside 2xx.
		/// </summary>
		public bool isError
		{
			get { return _error != null; }
		}

		public string error
		{
			get { return _error; }
		}

		public long responseCode
		{
			get { return _responseCode; }
		}

		/// <summary>
		/// Case-insensitive; null when the header did not come or no response has.
		/// </summary>
		public string GetResponseHeader(string inName)
		{
			string value;
			if (_responseHeaders != null && _responseHeaders.TryGetValue(inName, out value))
				return value;
			return null;
		}

		/// <summary>
		/// A transfer still running is abandoned.
		/// </summary>
		public void Dispose()
		{
			if (_transfer != null && !_isDone)
				_transfer.Abort();
			_disposed = true;
		}
	}
}
