using lib.locale;

/// <summary>
/// Info panel inviting the player to give feedback; a tap opens the feedback alert.
/// </summary>
public class InfoPanelPlayerFeedbackClass : InfoPanelBaseClass
{
	protected override string GetMessage()
	{
		return Loc.T("Please give us your feedback", "IDS_GIVE_US_FEEDBACK_TITLE");
	}

	protected override void OnTriggered()
	{
		GameClass.Obj.AskForPlayerFeedback();
	}
}
