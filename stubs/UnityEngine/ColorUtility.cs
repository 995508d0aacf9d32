// Stands in for the Unity engine: reads HTML colour strings ("#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA").
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		public static bool TryParseHtmlString(string inHtmlString, out Color outColor)
		{
			outColor = new Color(0f, 0f, 0f, 0f);
			// A colour name such as red gives false here, unlike Unity, which also reads a set of
			// named colours.
			if (string.IsNullOrEmpty(inHtmlString) || inHtmlString[0] != '#')
				return false;

			string hex = inHtmlString.Substring(1);
			uint bits;
			if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bits))
				return false;

			byte r;
			byte g;
			byte b;
			byte a = 255;
			switch (hex.Length)
			{
				case 3:
					r = (byte)(((bits >> 8) & 0xF) * 17);
					g = (byte)(((bits >> 4) & 0xF) * 17);
					b = (byte)((bits & 0xF) * 17);
					break;
				case 4:
					r = (byte)(((bits >> 12) & 0xF) * 17);
					g = (byte)(((bits >> 8) & 0xF) * 17);
					b = (byte)(((bits >> 4) & 0xF) * 17);
					a = (byte)((bits & 0xF) * 17);
					break;
				case 6:
					r = (byte)(bits >> 16);
					g = (byte)(bits >> 8);
					b = (byte)bits;
					break;
				case 8:
					r = (byte)(bits >> 24);
					g = (byte)(bits >> 16);
					b = (byte)(bits >> 8);
					a = (byte)bits;
					break;
				default:
					return false;
			}

			outColor = new Color32(r, g, b, a);
			return true;
		}
	}
}
