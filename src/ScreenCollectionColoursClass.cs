using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colours of one koi pattern of the collection, set with SetContext before the screen is
/// shown.
/// </summary>
public class ScreenCollectionColoursClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _patternNameText;

	private int? _patternIndex;

	/// <summary>
	/// The pattern to show; null clears it.
	/// </summary>
	public void SetContext(int? inPatternIndex)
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
