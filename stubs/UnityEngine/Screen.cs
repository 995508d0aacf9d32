// Stands in for the Unity engine: the screen of a portrait phone, 1080 x 1920 pixels.
namespace UnityEngine
{
	public static class Screen
	{
		private const int WIDTH = 1080;
		private const int HEIGHT = 1920;

		public static int width
		{
			get { return WIDTH; }
		}

		public static int height
		{
			get { return HEIGHT; }
		}

		public static float dpi
		{
			get { return 420f; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = WIDTH, height = HEIGHT }; }
		}
	}
}
