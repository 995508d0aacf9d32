// Stands in for the Unity engine: the current managed stack trace as text.
namespace UnityEngine
{
	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			// Frame 1 leaves out this method itself, as Unity does.
			return new System.Diagnostics.StackTrace(1, true).ToString();
		}
	}
}
