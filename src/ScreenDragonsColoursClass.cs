using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dragon colours of one pattern, set with SetContext before the screen is shown.
/// </summary>
public class ScreenDragonsColoursClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _patternNameText;

	private int? _patternIndex;

	/// <summary>
	/// The pattern to show, null to clear it; the screen lists no colours to select.
	/// </summary>
	public void SetContext(int? inPatternIndex, int inSelectedColourIndex)
	{
		_patternIndex = inPatternIndex;
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			_patternNameText.text = _patternIndex.HasValue ? FishNamesClass.PatternName(_patternIndex.Value) : string.Empty;
		}
	}
}
