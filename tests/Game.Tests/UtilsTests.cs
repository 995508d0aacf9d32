/*
 * Checks the helper classes by stepping the engine by hand. Each test first calls FreshEngine,
 * then advances EngineLoop.RunFrame with fixed deltas and checks the results: a tween's end
 * values, a mover's arrival, a loopback HTTP reply, a parsed reply and the form built from it, and
 * a value that survives a save and a reload. UtilsRulesTests calls the same FreshEngine, so both
 * classes share its temporary folder and the UNITY_DATA_DIR variable it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The helper layer's jobs, run through the first commit's classes on the engine loop.
/// </summary>
public class UtilsTests
{
	internal static void FreshEngine()
	{
		string dataDir = Path.Combine(Path.GetTempPath(), "koi-utils-tests");
		if (Directory.Exists(dataDir))
		{
			Directory.Delete(dataDir, true);
		}
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("UNITY_DATA_DIR", dataDir);
		EngineLoop.Reset();
	}

	[Fact]
	public void TweenMovesAndFadesToItsEndValuesThenCompletes()
	{
		FreshEngine();
		GameObject row = new GameObject("row");
		CanvasGroup group = row.AddComponent<CanvasGroup>();
		EasyMonoBehaviour target = row.AddComponent<EasyMonoBehaviour>();
		target.alpha = 1f;
		bool completed = false;

		Tween tween = new Tween(target, 0.5f);
		tween.moveX(10f);
		tween.fadeTo(0f);
		tween.OnComplete += (sender, args) => completed = true;
		tween.Activate();

		// Two 0.1 s frames cover 0.2 s of the 0.5 s tween, so x must lie strictly between its
		// start and 10, and OnComplete must not have fired yet.
		EngineLoop.RunFrame(0.1f);
		EngineLoop.RunFrame(0.1f);
		Assert.InRange(row.transform.localPosition.x, 0.1f, 9.9f);
		Assert.False(completed);

		// Five more frames bring the total to 0.7 s, past the duration, which leaves room for
		// completion to land a frame late. The end values must then be exact, and the CanvasGroup
		// alpha must reach 0 on the same object.
		for (int i = 0; i < 5; i++)
		{
			EngineLoop.RunFrame(0.1f);
		}
		Assert.True(completed);
		Assert.Equal(10f, row.transform.localPosition.x);
		Assert.Equal(0f, group.alpha);
	}

	[Fact]
	public void AcceleratorV2ArrivesAtItsTargetAndCallsBack()
	{
		FreshEngine();
		AcceleratorV2 mover = new GameObject("mover").AddComponent<AcceleratorV2>();
		AcceleratorV2 arrived = null;

		// The loop runs at most 100 frames of 0.05 s (5 s of game time) and stops as soon as the
		// callback fires. After each RunFrame the test calls FrameUpdate itself.
		mover.Accelerate(new Vector2(0f, 0f), new Vector2(100f, -50f), 200f, (AcceleratorV2 inMover) => arrived = inMover);
		for (int i = 0; i < 100 && arrived == null; i++)
		{
			EngineLoop.RunFrame(0.05f);
			mover.FrameUpdate();
			if (i == 5)
			{
				// By then six frames (0.3 s) have run, and the mover must be partway along rather
				// than at either end.
				Assert.InRange(mover.x, 0.1f, 99.9f);
			}
		}

		Assert.Same(mover, arrived);
		Assert.Equal(100f, mover.transform.localPosition.x);
		Assert.Equal(-50f, mover.transform.localPosition.y);

		// Sent on again from where it arrived, with no reset in between.
		arrived = null;
		// Starting from the arrival point checks that state left from the first trip does not
		// block a second Accelerate.
		mover.Accelerate(new Vector2(100f, -50f), new Vector2(0f, 0f), 200f, (AcceleratorV2 inMover) => arrived = inMover);
		for (int i = 0; i < 100 && arrived == null; i++)
		{
			EngineLoop.RunFrame(0.05f);
			mover.FrameUpdate();
		}
		Assert.Same(mover, arrived);
		Assert.Equal(0f, mover.transform.localPosition.x);
	}

	// Runs frames at about real speed until the loader reports, as the request completes on another thread.
	private static void RunUntil(Func<bool> inDone)
	{
		DateTime giveUp = DateTime.UtcNow.AddSeconds(20);
		while (!inDone() && DateTime.UtcNow < giveUp)
		{
			// Sleeping 10 ms of real time for each 0.01 s frame keeps game time close to real time
			// while the request runs on its own thread. The 20 s real-time deadline turns a hang
			// into a failed assertion.
			Thread.Sleep(10);
			EngineLoop.RunFrame(0.01f);
		}
	}

	[Fact]
	public void URLLoaderFetchesAReplyFromTheServer()
	{
		FreshEngine();
		string url = GameHarness.FreeLoopbackUrl();
		using (HttpListener listener = new HttpListener())
		{
			listener.Prefixes.Add(url);
			listener.Start();
			// The listener answers exactly one request and echoes its path, so the reply proves
			// which URL the loader asked for.
			Task serving = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				byte[] reply = Encoding.UTF8.GetBytes("result=ok&path=" + context.Request.Url.AbsolutePath);
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			});

			// One attempt with a 5 s limit, so any failure ends the load instead of retrying.
			URLLoader loader = URLLoader.Make(url + "tick", 1, 5f, null, false);
			string replyText = null;
			loader.LoadSucceededEvent += (sender, args) => replyText = ((URLLoader)sender).www.downloadHandler.text;
			loader.Load();
			RunUntil(() => replyText != null);

			Assert.Equal("result=ok&path=/tick", replyText);
		}
	}

	[Fact]
	public void URLVariablesReadsAReplyAndBuildsAForm()
	{
		FreshEngine();
		// "gift=a=b" splits only at the first '=', and the repeated "item" keeps both values in
		// order.
		URLVariables reply = new URLVariables("result=ok&seq=7&gift=a=b&item=1&item=2");

		Assert.Equal("ok", reply.getSingleValue("result"));
		Assert.Equal(7u, reply.seq);
		Assert.Equal("a=b", reply.getSingleValue("gift"));
		Assert.Equal(new List<string> { "1", "2" }, reply.getValues("item"));

		// The body is URL-encoded pairs joined by '&', and each pair is decoded before the
		// comparison. A repeated key is written once per value as "item[]", while single keys keep
		// their names.
		string body = Encoding.UTF8.GetString(reply.wwwForm.data);
		List<string> fields = new List<string>();
		foreach (string pair in body.Split('&'))
		{
			fields.Add(WebUtility.UrlDecode(pair));
		}
		Assert.Equal(new List<string> { "result=ok", "seq=7", "gift=a=b", "item[]=1", "item[]=2" }, fields);
	}

	[Fact]
	public void ValueObfuscatorKeepsAValueAcrossSaveAndLoad()
	{
		FreshEngine();
		ValueObfuscator saved = new ValueObfuscator();
		Assert.True(saved.SetNewValue(42));
		saved.SaveObfiscator();
		PlayerPrefs.Save();

		// A new session reads the preferences back from the data folder.
		EngineLoop.Reset();
		ValueObfuscator loaded = new ValueObfuscator();
		Assert.True(loaded.LoadObfiscatorValuesFromFile(null));
		Assert.Equal(42, loaded.GetUnvallidatedValue());
	}
}
