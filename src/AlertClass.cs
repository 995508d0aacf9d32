using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using lib.locale;

/// <summary>
/// One modal alert on the alert canvas: a title, a message and a row of buttons. Any button closes
/// the alert before it runs its action. An alert with no buttons stays until it is destroyed, or,
/// as the waiting-for-server alert, until its timeout runs out.
/// </summary>
public class AlertClass : MonoBehaviour
{
	public enum Type
	{
		ALERT_INFO,
		ALERT_STOP,
		ALERT_ERROR,
		ALERT_WARNING,
		ALERT_SUCCESS,
	}

#pragma warning disable 0649
	[SerializeField] private Text _titleText;
	[SerializeField] private Text _messageText;
	[SerializeField] private GameObject _buttonPanel;
#pragma warning restore 0649

	private List<Button> _buttons = new List<Button>();
	private bool _closed;

	/// <summary>
	/// A null title takes the default title of the type.
	/// </summary>
	public void Initialise(string inMessage, string inTitle, Type inType, ButtonSpecifier[] inButtons)
	{
		_titleText.text = inTitle != null ? inTitle : DefaultTitle(inType);
		_messageText.text = inMessage;

		if (inButtons != null)
		{
			for (int i = 0; i < inButtons.Length; i++)
			{
				AddButton(inButtons[i]);
			}
		}
	}

	/// <summary>
	/// Closes the alert at once: no button or timeout of it runs afterwards.
	/// </summary>
	public void Destroy()
	{
		if (_closed)
		{
			return;
		}
		_closed = true;
		StopAllCoroutines();
		for (int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].interactable = false;
		}
		AlertManager.AlertClosed(this);
		Destroy(gameObject);
	}

	public void StartTimeout(float inSeconds, UnityAction inTimeoutHandler)
	{
		StartCoroutine(WaitForTimeout(inSeconds, inTimeoutHandler));
	}

	private IEnumerator WaitForTimeout(float inSeconds, UnityAction inTimeoutHandler)
	{
		yield return new WaitForSecondsRealtime(inSeconds);
		Destroy();
		if (inTimeoutHandler != null)
		{
			inTimeoutHandler();
		}
	}

	private void AddButton(ButtonSpecifier inSpecifier)
	{
		GameObject buttonObject = new GameObject("Button " + inSpecifier.Label);
		buttonObject.transform.SetParent(_buttonPanel.transform, false);
		Button button = buttonObject.AddComponent<Button>();

		GameObject labelObject = new GameObject("Label");
		labelObject.transform.SetParent(buttonObject.transform, false);
		labelObject.AddComponent<Text>().text = inSpecifier.Label;

		// The cancel button sits first in the row.
		if (inSpecifier.IsCancel)
		{
			buttonObject.transform.SetAsFirstSibling();
		}

		button.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
		button.onClick.AddListener(delegate
		{
			ButtonClickedHandler(inSpecifier);
		});
		_buttons.Add(button);
	}

	private void ButtonClickedHandler(ButtonSpecifier inSpecifier)
	{
		Destroy();
		if (inSpecifier.Action != null)
		{
			inSpecifier.Action();
		}
	}

	private static string DefaultTitle(Type inType)
	{
		switch (inType)
		{
			case Type.ALERT_STOP:
				return Loc.T("Stop", "IDS_ALERT_STOP");
			case Type.ALERT_ERROR:
				return Loc.T("Error", "IDS_ALERT_ERROR");
			case Type.ALERT_WARNING:
				return Loc.T("Warning", "IDS_ALERT_WARNING");
			case Type.ALERT_SUCCESS:
				return Loc.T("Success", "IDS_ALERT_SUCCESS");
			default:
				return Loc.T("Information", "IDS_ALERT_INFO");
		}
	}
}
