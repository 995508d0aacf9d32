using lib.locale;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup announcing a decoration unlocked for the player's pond.
/// </summary>
public class PopupUnlockMyPond : PopupBaseClass
{
	[SerializeField] private Text _decorationNameText;
	[SerializeField] private RipplingButtonClass _okButton;

	protected override void Initialise()
	{
		_okButton.RippleEndEvent = StartHide;
		_buttonList.Add(_okButton);
		base.Initialise();
	}

	/// <summary>
	/// Prepares the popup for the decoration; false when the decoration data has no such tid.
	/// </summary>
	public bool TrySetupForUnlockDecoration(int inTid)
	{
		JSONNode decoration;
		if (!GameClass.Obj.ZenPondDecorationData.TryGetValue(inTid, out decoration))
		{
			return false;
		}
		decoration = ZenPondDecorationManagerClass.CheckForAdditionalArray(decoration);
		_decorationNameText.text = Loc.T(decoration["name"].Value, decoration["ids"].Value);
		return true;
	}
}
