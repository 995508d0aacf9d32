using System;

namespace lib.utils
{
	/// <summary>
	/// A mutable 2D point or vector; Set and rotate change it in place and return it for chaining.
	/// </summary>
	public class Vec2
	{
		public float x;
		public float y;

		public Vec2(float inX, float inY)
		{
			x = inX;
			y = inY;
		}

		public Vec2 Set(float inX, float inY)
		{
			x = inX;
			y = inY;
			return this;
		}

		/// <summary>
		/// Rotates about the origin by inRadians, counter-clockwise.
		/// </summary>
		public Vec2 rotate(float inRadians)
		{
			float cos = (float)Math.Cos(inRadians);
			float sin = (float)Math.Sin(inRadians);
			float newX = x * cos - y * sin;
			y = x * sin + y * cos;
			x = newX;
			return this;
		}
	}
}
