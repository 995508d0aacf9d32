// Stands in for the Unity engine: a 2D rectangle given by position and size.
namespace UnityEngine
{
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float inX, float inY, float inWidth, float inHeight)
		{
			_x = inX;
			_y = inY;
			_width = inWidth;
			_height = inHeight;
		}

		public float x
		{
			get { return _x; }
			set { _x = value; }
		}

		public float y
		{
			get { return _y; }
			set { _y = value; }
		}

		public float width
		{
			get { return _width; }
			set { _width = value; }
		}

		public float height
		{
			get { return _height; }
			set { _height = value; }
		}
	}
}
