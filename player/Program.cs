// Stands in for what Unity does at launch: it loads the game's first scene, whose root object carries
// GameController, and then runs the engine loop about 60 times a second until it is stopped (Ctrl+C).
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;

public static class Program
{
	private const float FRAME_SECONDS = 1f / 60f;

	public static int Main(string[] inArgs)
	{
		bool stopped = false;
		Console.CancelKeyPress += delegate (object inSender, ConsoleCancelEventArgs inArgsCancel)
		{
			inArgsCancel.Cancel = true;
			stopped = true;
		};

		GameObject root = new GameObject("GameController");
		root.AddComponent<GameController>();
		GameClass.Obj.StartGameEvent += delegate (object inSender, EventArgs inEventArgs)
		{
			Debug.Log("Player: the game has started (GameClass.StartGame has run).");
		};

		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		while (!stopped)
		{
			EngineLoop.RunFrame(FRAME_SECONDS);
			frames++;
			long wait = (long)(frames * FRAME_SECONDS * 1000) - clock.ElapsedMilliseconds;
			if (wait > 0)
			{
				Thread.Sleep((int)wait);
			}
		}
		return 0;
	}
}
