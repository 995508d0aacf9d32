using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension methods for engine objects and UI elements.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Changes the active state only when it differs, so OnEnable/OnDisable do not run needlessly.
	/// </summary>
	public static void SetActiveIfDifferent(this GameObject inObject, bool inActive)
	{
		if (inObject.activeSelf != inActive)
		{
			inObject.SetActive(inActive);
		}
	}

	public static void SetAlpha(this Graphic inGraphic, float inAlpha)
	{
		Color colour = inGraphic.color;
		colour.a = inAlpha;
		inGraphic.color = colour;
	}

	/// <summary>
	/// Shortens the text until it fits the width of its rectangle, ending it with inFiller (e.g. "...").
	/// Text that already fits is left as it is.
	/// </summary>
	public static void TruncateTextToAccomodateLengthWithFiller(this Text inText, string inFiller)
	{
		float maxWidth = inText.rectTransform.rect.width;
		string original = inText.text;
		if (string.IsNullOrEmpty(original) || inText.preferredWidth <= maxWidth)
		{
			return;
		}

		for (int length = original.Length - 1; length >= 0; length--)
		{
			inText.text = original.Substring(0, length).TrimEnd() + inFiller;
			if (inText.preferredWidth <= maxWidth)
			{
				return;
			}
		}
	}
}
