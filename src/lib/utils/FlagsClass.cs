using System.Collections.Generic;

namespace lib.utils
{
	/// <summary>
	/// Numbered on/off flags read from a hex string taken as a number: flag 0 is the lowest bit of
	/// the last hex digit, so "5" has flags 0 and 2 set. Length counts four flags per digit.
	/// </summary>
	public class FlagsClass
	{
		private List<bool> _bits = new List<bool>();

		public FlagsClass()
		{
		}

		public FlagsClass(string inHex)
		{
			if (string.IsNullOrEmpty(inHex))
			{
				return;
			}

			string hex = inHex.Trim();
			for (int i = hex.Length - 1; i >= 0; i--)
			{
				int nibble = HexValue(hex[i]);
				for (int bit = 0; bit < 4; bit++)
				{
					_bits.Add((nibble & (1 << bit)) != 0);
				}
			}
		}

		private static int HexValue(char inChar)
		{
			if (inChar >= '0' && inChar <= '9') return inChar - '0';
			if (inChar >= 'a' && inChar <= 'f') return inChar - 'a' + 10;
			if (inChar >= 'A' && inChar <= 'F') return inChar - 'A' + 10;
			return 0;
		}

		public int Length
		{
			get { return _bits.Count; }
		}

		public bool IsSet(int inIndex)
		{
			return inIndex >= 0 && inIndex < _bits.Count && _bits[inIndex];
		}

		public void Set(int inIndex)
		{
			while (_bits.Count <= inIndex)
			{
				_bits.Add(false);
			}
			_bits[inIndex] = true;
		}

		/// <summary>
		/// Clears every flag.
		/// </summary>
		public void Reset()
		{
			_bits.Clear();
		}
	}
}
