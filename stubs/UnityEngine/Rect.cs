// Stands in for the Unity engine: a 2D rectangle; the game reads its size.
namespace UnityEngine
{
	public struct Rect
	{
		private float _width;
		private float _height;

		public Rect(float inX, float inY, float inWidth, float inHeight)
		{
			_width = inWidth;
			_height = inHeight;
		}

		public float width
		{
			get { return _width; }
		}

		public float height
		{
			get { return _height; }
		}
	}
}
