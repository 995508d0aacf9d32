// Stands in for the game's server: the HTTP side. It serves the cdn/ files, the in-house interstitial
// (GetInterstitial.php, described by response headers) and routes every *.php request to GameWorld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
	public class GameServerHost
	{
		private const string INTERSTITIAL_PATH = "GetInterstitial.php";

		private readonly HttpListener _listener = new HttpListener();
		private readonly ServerData _data;
		private readonly GameWorld _world;
		private Thread _thread;

		public string PrefixUrl { get; private set; }

		/// <summary>
		/// The state of every player, for tests that look at what the client sent.
		/// </summary>
		public GameWorld World
		{
			get { return _world; }
		}

		private GameServerHost(string inPrefixUrl, string inCdnFolder)
		{
			PrefixUrl = inPrefixUrl.EndsWith("/") ? inPrefixUrl : inPrefixUrl + "/";
			_data = new ServerData(inCdnFolder);
			_world = new GameWorld(_data);
		}

		/// <summary>
		/// Listens on inPrefixUrl (e.g. http://127.0.0.1:5080/) and serves the cdn folder beside this
		/// assembly, or inCdnFolder.
		/// </summary>
		public static GameServerHost Start(string inPrefixUrl, string inCdnFolder = null)
		{
			if (inCdnFolder == null)
			{
				inCdnFolder = Path.Combine(AppContext.BaseDirectory, "cdn");
			}
			GameServerHost host = new GameServerHost(inPrefixUrl, inCdnFolder);
			host._listener.Prefixes.Add(host.PrefixUrl);
			host._listener.Start();
			host._thread = new Thread(host.Serve);
			host._thread.IsBackground = true;
			host._thread.Name = "GameServerHost";
			host._thread.Start();
			return host;
		}

		public void Stop()
		{
			_listener.Stop();
			_listener.Close();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext inContext)
		{
			HttpListenerResponse response = inContext.Response;
			try
			{
				string path = inContext.Request.Url.AbsolutePath;
				string prefixPath = new Uri(PrefixUrl).AbsolutePath;
				if (path.StartsWith(prefixPath))
				{
					path = path.Substring(prefixPath.Length);
				}

				if (path.StartsWith("cdn/"))
				{
					ServeFile(response, path.Substring(4));
				}
				else if (path == INTERSTITIAL_PATH)
				{
					ServeInterstitial(inContext.Request, response);
				}
				else
				{
					Dictionary<string, string> fields = ReadFields(inContext.Request);
					Reply reply;
					lock (_world)
					{
						reply = _world.Handle(path, fields);
					}
					if (reply == null)
					{
						response.StatusCode = 404;
						WriteBody(response, "text/plain", Encoding.UTF8.GetBytes("unknown request " + path));
					}
					else
					{
						WriteBody(response, reply.ContentType, Encoding.UTF8.GetBytes(reply.Body));
					}
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[GameServer] " + e);
				try
				{
					response.StatusCode = 500;
					WriteBody(response, "text/plain", Encoding.UTF8.GetBytes("server error"));
				}
				catch (Exception)
				{
					// the client has gone
				}
			}
		}

		/// <summary>
		/// The form fields of a POST and the query's key=value items.
		/// </summary>
		private static Dictionary<string, string> ReadFields(HttpListenerRequest inRequest)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			AddFields(fields, inRequest.Url.Query.TrimStart('?'));
			if (inRequest.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(inRequest.InputStream, Encoding.UTF8))
				{
					AddFields(fields, reader.ReadToEnd());
				}
			}
			return fields;
		}

		private static void AddFields(Dictionary<string, string> inFields, string inEncoded)
		{
			foreach (string pair in inEncoded.Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals <= 0)
				{
					continue;
				}
				string key = HttpUtility.UrlDecode(pair.Substring(0, equals));
				inFields[key] = HttpUtility.UrlDecode(pair.Substring(equals + 1));
			}
		}

		private void ServeFile(HttpListenerResponse inResponse, string inRelativePath)
		{
			byte[] content = _data.ReadCdnFile(inRelativePath);
			if (content == null)
			{
				inResponse.StatusCode = 404;
				WriteBody(inResponse, "text/plain", Encoding.UTF8.GetBytes("no such file"));
				return;
			}
			WriteBody(inResponse, ContentTypeOf(inRelativePath), content);
		}

		/// <summary>
		/// Chooses the player's interstitial; a file the client lists in cachedFiles is sent as headers
		/// only, with an empty body, so the client takes the image from its cache.
		/// </summary>
		private void ServeInterstitial(HttpListenerRequest inRequest, HttpListenerResponse inResponse)
		{
			string uid = inRequest.QueryString["uid"];
			string cachedFiles = inRequest.QueryString["cachedFiles"];
			Interstitial interstitial;
			lock (_world)
			{
				interstitial = _world.ChooseInterstitial(uid);
			}
			if (interstitial == null)
			{
				inResponse.StatusCode = 404;
				WriteBody(inResponse, "text/plain", Encoding.UTF8.GetBytes("no interstitial"));
				return;
			}

			HashSet<string> cached = new HashSet<string>((cachedFiles ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries));
			inResponse.AddHeader("zkfilename", interstitial.FileName);
			inResponse.AddHeader("zkstack", interstitial.Stack);
			inResponse.AddHeader("zkAdType", interstitial.AdType);
			inResponse.AddHeader("zkProduct", interstitial.Product);
			byte[] body = cached.Contains(interstitial.FileName) ? new byte[0] : _data.ReadCdnFile("interstitials/" + interstitial.FileName);
			WriteBody(inResponse, "image/png", body);
		}

		private static string ContentTypeOf(string inPath)
		{
			switch (Path.GetExtension(inPath))
			{
				case ".json":
					return "application/json";
				case ".xml":
					return "text/xml; charset=utf-8";
				case ".png":
					return "image/png";
				default:
					return "application/octet-stream";
			}
		}

		private static void WriteBody(HttpListenerResponse inResponse, string inContentType, byte[] inBody)
		{
			inResponse.ContentType = inContentType;
			inResponse.ContentLength64 = inBody.Length;
			inResponse.OutputStream.Write(inBody, 0, inBody.Length);
			inResponse.OutputStream.Close();
		}
	}

	/// <summary>
	/// A reply body: URLVariables text (key=value&amp;...) or JSON.
	/// </summary>
	public class Reply
	{
		public string ContentType = "text/plain; charset=utf-8";
		public string Body;
	}
}
