using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using lib.locale;
using lib.utils;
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

	[Fact]
	public void CompareVersionNumbersFindsAClientOlderThanTheServersMinimum()
	{
		// GameClass treats a negative answer for (client version, minimum) as a client too old to play.
		Assert.True(Common.CompareVersionNumbers("2.0.0", "2.0.1") < 0);
		Assert.True(Common.CompareVersionNumbers("1.9", "1.10") < 0);
		Assert.True(Common.CompareVersionNumbers("2.0.0", "1.10.3") > 0);
		Assert.Equal(0, Common.CompareVersionNumbers("2.0.0", "2.0"));
		Assert.Equal(0, Common.CompareVersionNumbers("2.0.0", "2.0.0"));
	}

	[Fact]
	public void DelayTextsUseTheRightUnits()
	{
		Assert.Equal("59 seconds", Common.DelayToString(59));
		Assert.Equal("1 minute", Common.DelayToString(60));
		Assert.Equal("59 minutes", Common.DelayToString(3599));
		Assert.Equal("2 hours", Common.DelayToString(7300));
		Assert.Equal("3 days", Common.DelayToString(3 * Common.SECONDS_PER_DAY + 5));
		Assert.Equal("0 seconds", Common.DelayToString(-5));

		Assert.Equal("2 hours 2 seconds", Common.DelayToFullString(7202));
		Assert.Equal("1 day 1 hour 1 minute 1 second", Common.DelayToFullString(Common.SECONDS_PER_DAY + 3661));
		Assert.Equal("0 seconds", Common.DelayToFullString(0));
	}

	[Fact]
	public void FlagsReadTheServersHexFromItsLowestBit()
	{
		// "a1" is 1010 0001: flags 0, 5 and 7.
		FlagsClass flags = new FlagsClass("A1");
		Assert.Equal(8, flags.Length);
		List<int> set = new List<int>();
		for (int i = -1; i <= flags.Length; i++)
		{
			if (flags.IsSet(i))
			{
				set.Add(i);
			}
		}
		Assert.Equal(new List<int> { 0, 5, 7 }, set);

		// A newly unlocked flag past the known ones extends them.
		FlagsClass achievements = new FlagsClass("1");
		achievements.Set(9);
		Assert.True(achievements.IsSet(9));
		Assert.True(achievements.IsSet(0));
		Assert.Equal(0, new FlagsClass(string.Empty).Length);
	}

	private static void SetLocState(string inLanguage, Dictionary<string, string> inDictionary)
	{
		typeof(Loc).GetField("_language", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, inLanguage);
		typeof(Loc).GetField("_languageDictionary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, inDictionary);
	}

	[Fact]
	public void LocFallsBackToEnglishOrShowsAMissingText()
	{
		UtilsTests.FreshEngine();
		try
		{
			// The stand-in phone speaks English: every text is its English argument, known or not.
			SetLocState(null, null);
			OfflineLoc.Initialise();
			Assert.Equal("en", Loc.Language);
			Assert.Equal("Cancel", Loc.T("Cancel", "IDS_NOT_IN_ANY_FILE"));

			// In French before the file has come, the built-in messages answer, by the id made from
			// the English text or given; a text they lack is shown as missing.
			SetLocState("fr", null);
			OfflineLoc.Initialise();
			Assert.Equal("Réessayer", Loc.T("Retry"));
			Assert.Equal("Informations", Loc.T("Info", "IDS_ALERT_INFO"));
			Assert.Equal("?????", Loc.T("Cancel"));

			// Arguments fill their "{index:label}" blocks; a block with no argument is dropped.
			Loc.StoreOfflineTranslations(new Dictionary<string, string> { { "IDS_LAST_PLAYED", "Joué il y a {0:durée}.{1:x}" } });
			Assert.Equal("Joué il y a 2 jours.", Loc.T("Last played 2 days ago.", "IDS_LAST_PLAYED", "2 jours"));
		}
		finally
		{
			SetLocState(null, null);
		}
	}
}
