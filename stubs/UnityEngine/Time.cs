// Stands in for the Unity engine: the clock that EngineLoop.RunFrame advances.
namespace UnityEngine
{
	public class Time
	{
		private const float MAXIMUM_DELTA_TIME = 1f / 3f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float maximumDeltaTime
		{
			get { return MAXIMUM_DELTA_TIME; }
		}

		internal static void Advance(float inDeltaTime)
		{
			unscaledDeltaTime = inDeltaTime;
			// deltaTime is neither capped at maximumDeltaTime nor scaled, unlike Unity, which caps
			// it and applies timeScale.
			deltaTime = inDeltaTime;
			time += deltaTime;
			unscaledTime += inDeltaTime;
			realtimeSinceStartup += inDeltaTime;
			frameCount++;
		}

		internal static void ResetStandIn()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
