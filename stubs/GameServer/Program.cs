// Stands in for the game's server: the console entry, listening on GAME_SERVER_URL (default http://127.0.0.1:5080/) until stopped.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] inArgs)
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url))
			{
				url = "http://127.0.0.1:5080/";
			}

			GameServerHost host = GameServerHost.Start(url);
			Console.WriteLine("Game server stand-in listening on " + host.PrefixUrl + " (Ctrl+C stops it)");

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (inSender, inEvent) =>
			{
				inEvent.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			host.Stop();
		}
	}
}
