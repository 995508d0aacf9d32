// Stands in for the Unity engine: an RGBA colour with byte components, convertible to and from Color.
namespace UnityEngine
{
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte inR, byte inG, byte inB, byte inA)
		{
			r = inR;
			g = inG;
			b = inB;
			a = inA;
		}

		public static implicit operator Color(Color32 inColor)
		{
			return new Color(inColor.r / 255f, inColor.g / 255f, inColor.b / 255f, inColor.a / 255f);
		}

		/// <summary>
		/// Each component is clamped to 0..1 and rounded to a byte.
		/// </summary>
		public static implicit operator Color32(Color inColor)
		{
			return new Color32(ToByte(inColor.r), ToByte(inColor.g), ToByte(inColor.b), ToByte(inColor.a));
		}

		private static byte ToByte(float inValue)
		{
			return (byte)System.Math.Round(System.Math.Clamp(inValue, 0f, 1f) * 255f);
		}
	}
}
