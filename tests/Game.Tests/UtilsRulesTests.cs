using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using lib.locale;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the helper layer's jobs rest on.
/// </summary>
public class UtilsRulesTests
{
	/// <summary>
	/// Runs frames until inDone holds (or 20 s of real time pass). Game time stands still while the
	/// loader's request is on the wire, as that completes in real time on another thread; otherwise
	/// each frame moves it on by inDelta.
	/// </summary>
	private static void RunLoader(URLLoader inLoader, float inDelta, Func<bool> inDone)
	{
		DateTime giveUp = DateTime.UtcNow.AddSeconds(20);
		while (!inDone() && DateTime.UtcNow < giveUp)
		{
			bool onTheWire = inLoader.www != null && !inLoader.www.isDone;
			if (onTheWire)
			{
				Thread.Sleep(5);
			}
			EngineLoop.RunFrame(onTheWire ? 0f : inDelta);
		}
	}

	[Fact]
	public void URLLoaderPausesAfterAnErrorThenTriesAgain()
	{
		UtilsTests.FreshEngine();
		string url = GameHarness.FreeLoopbackUrl();
		URLLoader loader = URLLoader.Make(url + "tick", 3, 5f, null, false);
		string replyText = null;
		float answeredAt = -1f;
		loader.LoadSucceededEvent += (sender, args) =>
		{
			replyText = loader.www.downloadHandler.text;
			answeredAt = Time.time;
		};
		loader.Load();

		// The first attempt finds the port closed; the server comes up during the pause.
		RunLoader(loader, 0.5f, () => loader.www == null);
		using (HttpListener listener = new HttpListener())
		{
			listener.Prefixes.Add(url);
			listener.Start();
			Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				byte[] reply = Encoding.UTF8.GetBytes("result=ok");
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			});
			RunLoader(loader, 0.5f, () => replyText != null);
		}

		Assert.Equal("result=ok", replyText);
		Assert.InRange(answeredAt, 2f, 2.1f);
	}

	[Fact]
	public void URLLoaderGivesUpAfterItsAttemptsOrItsTotalTime()
	{
		UtilsTests.FreshEngine();

		// A server that takes the connection and never answers: each attempt times out and the next
		// starts at once, with no pause, until the attempts are used up.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			URLLoader loader = URLLoader.Make("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", 2, 1f, null, false);
			float failedAt = -1f;
			loader.LoadFailedEvent += (sender, args) => failedAt = Time.time;
			loader.Load();
			for (int i = 0; i < 40 && failedAt < 0f; i++)
			{
				EngineLoop.RunFrame(0.1f);
			}
			Assert.InRange(failedAt, 1.9f, 2.3f);
			Assert.Equal("maxFails", loader.LastError);
		}
		finally
		{
			silent.Stop();
		}

		// A closed port: 10 attempts of a second allow 10 s in all; an error is followed by a 2 s pause,
		// so after the fifth error (at 8 s) the next pause would pass the limit and the loader stops,
		// keeping the request's own error.
		float closedFailedAt = -1f;
		URLLoader closed = URLLoader.Make(GameHarness.FreeLoopbackUrl(), 10, 1f, null, false);
		closed.LoadFailedEvent += (sender, args) => closedFailedAt = Time.time;
		float start = Time.time;
		closed.Load();
		RunLoader(closed, 0.5f, () => closedFailedAt >= 0f);
		Assert.InRange(closedFailedAt - start, 7.9f, 8.1f);
		Assert.False(string.IsNullOrEmpty(closed.LastError));
		Assert.NotEqual("totalTimeOut", closed.LastError);
	}

	[Fact]
	public void URLVariablesAnswersMissingRepeatedAndMalformedKeys()
	{
		URLVariables reply = new URLVariables("result=ok&flag&seq=x&checkSeq=3&checkSeq=4&item=1&item=2");
		string text;
		int number;

		Assert.Null(reply.getSingleValue("missing"));
		Assert.Null(reply.getSingleIntValue("missing"));
		Assert.False(reply.tryGetSingleValue("missing", out text));
		Assert.False(reply.tryGetSingleIntValue("missing", out number));

		// A part without '=' is a key with an empty value; a value that is not a number reads as none.
		Assert.Equal(string.Empty, reply.getSingleValue("flag"));
		Assert.Null(reply.seq);

		// A key meant to be unique that comes twice is refused; without the check the first value wins.
		Assert.Throws<Exception>(() => reply.checkSeq);
		Assert.Throws<Exception>(() => reply.tryGetSingleValue("item", out text));
		Assert.Throws<Exception>(() => reply.tryGetSingleIntValue("item", out number));
		Assert.Equal("1", reply.getSingleValue("item"));
	}

	[Fact]
	public void ValueObfuscatorRefusesAValueWhoseChecksOnDiskWereChanged()
	{
		UtilsTests.FreshEngine();
		ValueObfuscator saved = new ValueObfuscator();
		Assert.True(saved.SetNewValue(42));
		saved.SaveObfiscator();

		foreach (string key in new string[] { "cs", "md" })
		{
			int kept = PlayerPrefs.GetInt(key);
			PlayerPrefs.SetInt(key, kept + 100);
			ValueObfuscator loaded = new ValueObfuscator();
			Assert.False(loaded.LoadObfiscatorValuesFromFile(null));
			// A value that fails its check takes no new value.
			Assert.False(loaded.SetNewValue(1000));
			Assert.Equal(42, loaded.GetUnvallidatedValue());
			PlayerPrefs.SetInt(key, kept);
		}
	}

	/// <summary>
	/// Loc as a new process has it: no language read from the phone yet, no file loaded.
	/// </summary>
	private static void ResetLoc()
	{
		typeof(Loc).GetField("_language", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Loc).GetField("_languageDictionary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	[Fact]
	public void LocFallsBackToEnglishOrShowsAMissingText()
	{
		UtilsTests.FreshEngine();
		try
		{
			// On an English phone every text is its English argument, known or not.
			ResetLoc();
			OfflineLoc.Initialise();
			Assert.Equal("en", Loc.Language);
			Assert.Equal("Cancel", Loc.T("Cancel", "IDS_NOT_IN_ANY_FILE"));

			// On a French phone before the file has come, the built-in messages answer, by the id
			// made from the English text or given; a text they lack is shown as missing.
			Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "French");
			ResetLoc();
			OfflineLoc.Initialise();
			Assert.Equal("fr", Loc.Language);
			Assert.Equal("Réessayer", Loc.T("Retry"));
			Assert.Equal("Informations", Loc.T("Info", "IDS_ALERT_INFO"));
			Assert.Equal("?????", Loc.T("Cancel"));

			// Arguments fill their "{index:label}" blocks; a block with no argument is dropped.
			Loc.StoreOfflineTranslations(new Dictionary<string, string> { { "IDS_LAST_PLAYED", "Joué il y a {0:durée}.{1:x}" } });
			Assert.Equal("Joué il y a 2 jours.", Loc.T("Last played 2 days ago.", "IDS_LAST_PLAYED", "2 jours"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
			ResetLoc();
		}
	}
}
