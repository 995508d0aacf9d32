namespace lib.utils
{
	/// <summary>
	/// Log categories shown highlighted in the console; passed to Common.OutputAppendText as its
	/// category and written whenever debug output is allowed.
	/// </summary>
	public static class ColouredUnityLogHandler
	{
		public const uint DebugRed_LongOutput = 0x80000000;
	}
}
