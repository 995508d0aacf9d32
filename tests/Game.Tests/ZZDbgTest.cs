using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class DbgTest
{
	private readonly ITestOutputHelper _out;
	public DbgTest(ITestOutputHelper o) { _out = o; }
	[Fact]
	public void Dbg()
	{
		for (int k = 0; k < 2; k++) {
		GameHarness.CreateGame();
		var sw = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < 200; i++)
		{
			EngineLoop.RunFrame(1/60f); System.Threading.Thread.Sleep(2);
			if (CallableInterstitial.Obj == null || CallableInterstitial.Obj.State != CallableInterstitial.InterstitialState.IsLoading) { _out.WriteLine(k + " frame " + i + " ms " + sw.ElapsedMilliseconds + " interstitial=" + (CallableInterstitial.Obj != null ? CallableInterstitial.Obj.State.ToString() : "none")); break; }
		}
		}
	}
}
