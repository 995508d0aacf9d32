using UnityEngine;
using UnityEngine.Events;
using lib.locale;

/// <summary>
/// Shows modal alerts on GameController's alert canvas, the newest on top. There is at most one
/// waiting-for-server alert: showing another replaces it, and hiding it cancels its timeout.
/// </summary>
public static class AlertManager
{
	private const float DEFAULT_WAITING_FOR_SERVER_SECONDS = 10f;

	private static AlertClass _waitingForServerAlert = null;

	public static bool IsWaitingForServer
	{
		get { return _waitingForServerAlert != null; }
	}

	/// <summary>
	/// Null buttons make an alert that cannot be closed by the player.
	/// </summary>
	public static AlertClass ShowAlert(string inMessage, string inTitle, AlertClass.Type inType, ButtonSpecifier[] inButtons)
	{
		GameObject alertObject = new GameObject("Alert");
		alertObject.transform.SetParent(GameController.Obj.AlertCanvas.transform, false);
		AlertClass alert = alertObject.AddComponent<AlertClass>();
		alert.Initialise(inMessage, inTitle, inType, inButtons);
		return alert;
	}

	public static AlertClass ShowAlertOk(string inMessage, string inTitle = null, AlertClass.Type inType = AlertClass.Type.ALERT_INFO, UnityAction inOkHandler = null)
	{
		return ShowAlert(inMessage, inTitle, inType, new ButtonSpecifier[] { new ButtonSpecifier(Loc.T("OK", "IDS_OK"), inOkHandler) });
	}

	public static AlertClass ShowAlertYesNo(string inMessage, string inTitle, AlertClass.Type inType, UnityAction inYesHandler, UnityAction inNoHandler = null)
	{
		return ShowAlert(inMessage, inTitle, inType, new ButtonSpecifier[] {
			new ButtonSpecifier(Loc.T("No", "IDS_NO"), inNoHandler, true),
			new ButtonSpecifier(Loc.T("Yes", "IDS_YES"), inYesHandler) });
	}

	/// <summary>
	/// The timeout handler runs after inSeconds of real time unless HideWaitingForServerAlert comes
	/// first.
	/// </summary>
	public static void ShowWaitingForServerAlert(string inMessage, UnityAction inTimeoutHandler, float inSeconds = DEFAULT_WAITING_FOR_SERVER_SECONDS)
	{
		HideWaitingForServerAlert();

		string message = inMessage != null ? inMessage : Loc.T("Waiting for the server...", "IDS_WAITING_FOR_SERVER");
		_waitingForServerAlert = ShowAlert(message, null, AlertClass.Type.ALERT_INFO, null);
		_waitingForServerAlert.StartTimeout(inSeconds, inTimeoutHandler);
	}

	public static void HideWaitingForServerAlert()
	{
		if (_waitingForServerAlert != null)
		{
			_waitingForServerAlert.Destroy();
		}
		_waitingForServerAlert = null;
	}

	/// <summary>
	/// Called by every alert as it closes.
	/// </summary>
	public static void AlertClosed(AlertClass inAlert)
	{
		if (inAlert == _waitingForServerAlert)
		{
			_waitingForServerAlert = null;
		}
	}
}
