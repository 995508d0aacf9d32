using lib.locale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup offering to connect the game to a social account, and to restore another game of the
/// signed-in accounts. Listeners of OnFadeOutCompleteHandler hear when it has closed.
/// </summary>
public class PopupAccountLoginClass : PopupBaseClass
{
	public delegate void FadeOutCompleteHandler();

	public static event FadeOutCompleteHandler OnFadeOutCompleteHandler;

	[SerializeField] private RipplingButtonClass _facebookButton;
	[SerializeField] private RipplingButtonClass _restoreButton;
	[SerializeField] private RipplingButtonClass _closeButton;

	protected override void Initialise()
	{
		_facebookButton.GetComponentInChildren<Text>(true).text = Loc.T("Connect With Facebook", "IDS_FACEBOOK_CONNECT");
		_facebookButton.RippleEndEvent = FacebookButtonTriggeredHandler;
		_restoreButton.GetComponentInChildren<Text>(true).text = Loc.T("Restore", "IDS_RESTORE");
		_restoreButton.RippleEndEvent = RestoreButtonTriggeredHandler;
		_closeButton.RippleEndEvent = StartHide;
		_buttonList.Add(_facebookButton);
		_buttonList.Add(_restoreButton);
		_buttonList.Add(_closeButton);
		base.Initialise();
	}

	private void FacebookButtonTriggeredHandler()
	{
		if (!FacebookClass.Obj.Connecting)
		{
			FacebookClass.Obj.Connect();
		}
		StartHide();
	}

	/// <summary>
	/// The player asks for the list, so the restore popup opens when it arrives.
	/// </summary>
	private void RestoreButtonTriggeredHandler()
	{
		StartHide();
		GameClass.Obj.GetGamesFromLoggedInSocialIDs();
	}

	protected override void OnFadeOutComplete(Mode inMode)
	{
		base.OnFadeOutComplete(inMode);
		if (inMode == Mode.Remove && OnFadeOutCompleteHandler != null)
		{
			OnFadeOutCompleteHandler();
		}
	}
}
