// Stands in for what Unity does at launch: it loads the game's first scene, whose root object carries
// GameController, and then runs the engine loop about 60 times a second until it is stopped (Ctrl+C).
// There is no screen or touch here: each alert that appears is printed, and a line typed on the console
// taps the newest alert's button with that label (an empty line taps its last button, OK or Yes).
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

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

		Thread console = new Thread(ReadTaps);
		console.IsBackground = true;
		console.Start();

		HashSet<AlertClass> shown = new HashSet<AlertClass>();
		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		while (!stopped)
		{
			EngineLoop.RunFrame(FRAME_SECONDS);
			PrintNewAlerts(shown);
			frames++;
			long wait = (long)(frames * FRAME_SECONDS * 1000) - clock.ElapsedMilliseconds;
			if (wait > 0)
			{
				Thread.Sleep((int)wait);
			}
		}
		return 0;
	}

	private static void PrintNewAlerts(HashSet<AlertClass> inShown)
	{
		foreach (AlertClass alert in GameController.Obj.AlertCanvas.GetComponentsInChildren<AlertClass>())
		{
			if (inShown.Add(alert))
			{
				List<string> texts = new List<string>();
				foreach (Text text in alert.GetComponentsInChildren<Text>())
				{
					texts.Add(text.text);
				}
				Console.WriteLine("Player: alert: " + string.Join(" | ", texts));
			}
		}
	}

	private static void ReadTaps()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string label = line.Trim();
			EngineLoop.Post(delegate { TapAlertButton(label); });
		}
	}

	private static void TapAlertButton(string inLabel)
	{
		AlertClass[] alerts = GameController.Obj.AlertCanvas.GetComponentsInChildren<AlertClass>();
		if (alerts.Length == 0)
		{
			return;
		}
		Button[] buttons = alerts[alerts.Length - 1].GetComponentsInChildren<Button>();
		for (int i = buttons.Length - 1; i >= 0; i--)
		{
			if (inLabel.Length == 0 || string.Equals(buttons[i].GetComponentInChildren<Text>().text, inLabel, StringComparison.OrdinalIgnoreCase))
			{
				buttons[i].onClick.Invoke();
				return;
			}
		}
	}
}
