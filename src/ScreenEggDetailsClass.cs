using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one egg of the egg list, set with SetContext before the screen is shown.
/// </summary>
public class ScreenEggDetailsClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _hatchTimeText;

	private EggDataClass _egg;

	/// <summary>
	/// The egg to show; null clears it.
	/// </summary>
	public void SetContext(EggDataClass inEgg)
	{
		_egg = inEgg;
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			_hatchTimeText.text = _egg != null ? lib.utils.Common.DelayToFullString(Mathf.Max(0, _egg.ClientSecondsRemainingUntilHatch)) : string.Empty;
		}
	}
}
