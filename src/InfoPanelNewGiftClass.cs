using lib.locale;

/// <summary>
/// Info panel telling the player a friend has sent a koi; a tap opens the inbox.
/// </summary>
public class InfoPanelNewGiftClass : InfoPanelBaseClass
{
	protected override string GetMessage()
	{
		return Loc.T("A friend", "IDS_A_FRIEND") + " " + Loc.T("has sent you a koi", "IDS_INBOX_ITEM_SENT_YOU_A_KOI");
	}

	protected override void OnTriggered()
	{
		GameController.Obj.screenNavigator.Push(typeof(ScreenInboxClass));
	}
}
