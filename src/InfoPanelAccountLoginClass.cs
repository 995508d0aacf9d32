using lib.locale;

/// <summary>
/// Info panel inviting the player to connect an account; a tap opens the account login popup.
/// It is taken away once an account is connected.
/// </summary>
public class InfoPanelAccountLoginClass : InfoPanelBaseClass
{
	protected override string GetMessage()
	{
		return Loc.T("Connect With Facebook", "IDS_FACEBOOK_CONNECT");
	}

	protected override void OnTriggered()
	{
		GameController.Obj.GetPopup<PopupAccountLoginClass>().Show();
	}
}
