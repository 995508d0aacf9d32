using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one koi, set with SetContext before the screen is shown.
/// </summary>
public class ScreenFishDetailsClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _fishNameText;

	private GeneticsClass _genetics;

	/// <summary>
	/// The koi to show; null clears it.
	/// </summary>
	public void SetContext(GeneticsClass inGenetics)
	{
		_genetics = inGenetics;
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			_fishNameText.text = _genetics != null ? _genetics.DisplayDefaultName : string.Empty;
		}
	}
}
