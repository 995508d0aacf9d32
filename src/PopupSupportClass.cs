using lib.locale;
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Support popup: how to reach the game's support, with a button to its web page.
/// </summary>
public class PopupSupportClass : PopupBaseClass
{
	[SerializeField] private RipplingButtonClass _supportPageButton;
	[SerializeField] private RipplingButtonClass _closeButton;

	protected override void Initialise()
	{
		_title.text = Loc.T("Support", "IDS_HELP_SUPPORT");
		_supportPageButton.RippleEndEvent = () => OpenURL.OpenURLScheme(GameClass.ZEN_KOI_TWO_PAGE_URL);
		_closeButton.RippleEndEvent = StartHide;
		_buttonList.Add(_supportPageButton);
		_buttonList.Add(_closeButton);
		base.Initialise();
	}
}
