using System;

/// <summary>
/// Base64 for binary data sent to and from the server. With inUrlSafe the '+' and '/' digits are
/// written as '-' and '_', so the text can go into a URL or form as it is.
/// </summary>
public static class Base64
{
	public static string encodeByteArray(byte[] inData, bool inUrlSafe)
	{
		string encoded = Convert.ToBase64String(inData);
		if (inUrlSafe)
		{
			encoded = encoded.Replace('+', '-').Replace('/', '_');
		}
		return encoded;
	}

	/// <summary>
	/// Accepts text with or without its '=' padding.
	/// </summary>
	public static byte[] decodeToByteArray(string inEncoded, bool inUrlSafe)
	{
		string encoded = inEncoded.Trim();
		if (inUrlSafe)
		{
			encoded = encoded.Replace('-', '+').Replace('_', '/');
		}
		if (encoded.Length % 4 != 0)
		{
			encoded = encoded.PadRight(encoded.Length + 4 - encoded.Length % 4, '=');
		}
		return Convert.FromBase64String(encoded);
	}
}
