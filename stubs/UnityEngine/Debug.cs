// Stands in for the Unity engine: Debug logging, written to the console (errors and exceptions to standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object inMessage)
		{
			Console.Out.WriteLine(ToText(inMessage));
		}

		public static void LogWarning(object inMessage)
		{
			Console.Out.WriteLine("Warning: " + ToText(inMessage));
		}

		public static void LogError(object inMessage)
		{
			Console.Error.WriteLine("Error: " + ToText(inMessage));
		}

		public static void LogException(Exception inException)
		{
			Console.Error.WriteLine("Exception: " + inException);
		}

		private static string ToText(object inMessage)
		{
			return inMessage == null ? "Null" : inMessage.ToString();
		}
	}
}
