// Stands in for the Unity engine: one transfer behind UnityWebRequest and WWW, run on the thread pool through HttpClient
// (or read from a local file) and reported back on the engine loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class WebTransfer
	{
		private static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

		// Written on the pool thread; read only after the completion has been posted to the loop.
		internal long ResponseCode;
		internal string StatusLine;
		internal string Error;
		internal byte[] Data;
		internal Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Starts the transfer. inOnDone runs on the engine loop (through EngineLoop.Post) once it has ended, failed
		/// or been aborted.
		/// </summary>
		internal static WebTransfer Start(string inUrl, string inMethod, byte[] inBody, Dictionary<string, string> inHeaders, Action<WebTransfer> inOnDone)
		{
			WebTransfer transfer = new WebTransfer();

			Task.Run(async () =>
			{
				try
				{
					if (IsLocalFile(inUrl))
						await transfer.ReadFile(inUrl);
					else
						await transfer.Send(inUrl, inMethod, inBody, inHeaders);
				}
				catch (OperationCanceledException)
				{
					transfer.Error = "Request aborted";
				}
				catch (HttpRequestException e)
				{
					if (e.HttpRequestError == HttpRequestError.NameResolutionError)
						transfer.Error = "Cannot resolve destination host";
					else if (e.HttpRequestError == HttpRequestError.ConnectionError)
						transfer.Error = "Cannot connect to destination host";
					else
						transfer.Error = e.Message;
				}
				catch (Exception e)
				{
					transfer.Error = e.Message;
				}

				EngineLoop.Post(() => inOnDone(transfer));
			});
			return transfer;
		}

		internal void Abort()
		{
			_cancel.Cancel();
		}

		/// <summary>
		/// A file:// URL or a plain path (no scheme) names a local file.
		/// </summary>
		private static bool IsLocalFile(string inUrl)
		{
			return inUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !inUrl.Contains("://");
		}

		private async Task ReadFile(string inUrl)
		{
			string path = inUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(inUrl).LocalPath : inUrl;
			if (!File.Exists(path))
			{
				Error = "Cannot connect to destination host";
				return;
			}

			Data = await File.ReadAllBytesAsync(path, _cancel.Token);
			ResponseCode = 200;
		}

		private async Task Send(string inUrl, string inMethod, byte[] inBody, Dictionary<string, string> inHeaders)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(inMethod), inUrl))
			{
				if (inBody != null)
					request.Content = new ByteArrayContent(inBody);

				foreach (KeyValuePair<string, string> header in inHeaders)
				{
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(header.Key);
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}

				using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
				{
					Data = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
						Headers[header.Key] = string.Join(", ", header.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
						Headers[header.Key] = string.Join(", ", header.Value);

					int code = (int)response.StatusCode;
					ResponseCode = code;
					StatusLine = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
					if (code < 200 || code > 299)
						Error = StatusLine;
				}
			}
		}
	}
}
