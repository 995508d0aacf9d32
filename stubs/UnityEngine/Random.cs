// Stands in for the Unity engine: the shared random number source.
namespace UnityEngine
{
	public sealed class Random
	{
		private static readonly object _lock = new object();
		private static System.Random _source = new System.Random();

		/// <summary>
		/// From 0 to 1, both ends included.
		/// </summary>
		public static float value
		{
			get
			{
				lock (_lock)
				{
					return _source.Next(0, 16777217) / 16777216f;
				}
			}
		}

		/// <summary>
		/// Min included, max excluded; equal bounds answer min, and reversed bounds answer a number in (max, min].
		/// </summary>
		public static int Range(int inMin, int inMax)
		{
			if (inMin == inMax)
				return inMin;

			lock (_lock)
			{
				if (inMin < inMax)
					return (int)(inMin + (long)(_source.NextDouble() * ((long)inMax - inMin)));
				return (int)(inMin - (long)(_source.NextDouble() * ((long)inMin - inMax)));
			}
		}

		/// <summary>
		/// Both ends included.
		/// </summary>
		public static float Range(float inMin, float inMax)
		{
			return inMin + (inMax - inMin) * value;
		}
	}
}
