using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dragon colours of one pattern, set with SetContext before the screen is shown.
/// </summary>
public class ScreenDragonsColoursClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _patternNameText;

	private int? _patternIndex;
	private int _selectedColourIndex;

	/// <summary>
	/// The pattern to show, null to clear it, and the colour selected first.
	/// </summary>
	public void SetContext(int? inPatternIndex, int inSelectedColourIndex)
	{
		_patternIndex = inPatternIndex;
		_selectedColourIndex = inSelectedColourIndex;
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
