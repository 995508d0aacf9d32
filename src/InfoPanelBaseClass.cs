using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the info panels: a message shown for a few seconds by InfoPanelControllerClass.
/// Tapping the panel runs its action and takes it away. The panel object comes from
/// PrefabInstantiator.MakeInfoPanel, with a Button and a child Text.
/// </summary>
public class InfoPanelBaseClass : MonoBehaviour
{
	protected Text _messageText;
	private Button _button;
	private int _displaySeconds = InfoPanelControllerClass.DEFAULT_DISPLAY_SECONDS;
	private bool _hiding;

	protected virtual void Awake()
	{
		_messageText = GetComponentInChildren<Text>(true);
		_button = GetComponent<Button>();
		if (_button != null)
		{
			_button.onClick.AddListener(PanelTriggeredHandler);
		}
	}

	/// <summary>
	/// Sets the message and queues the panel to be shown for inDisplaySeconds.
	/// </summary>
	public virtual void Initialise(int inDisplaySeconds)
	{
		_displaySeconds = inDisplaySeconds;
		if (_messageText != null)
		{
			_messageText.text = GetMessage();
		}
		if (InfoPanelControllerClass.Obj != null)
		{
			InfoPanelControllerClass.Obj.AddPanel(this);
		}
		else
		{
			Show();
		}
	}

	protected virtual string GetMessage()
	{
		return string.Empty;
	}

	/// <summary>
	/// Runs when the player taps the panel.
	/// </summary>
	protected virtual void OnTriggered()
	{
	}

	public void Show()
	{
		StopAllCoroutines();
		StartCoroutine(DisplayAndHide());
	}

	private IEnumerator DisplayAndHide()
	{
		yield return new WaitForSecondsRealtime(_displaySeconds);
		Hide();
	}

	private void PanelTriggeredHandler()
	{
		if (!_hiding)
		{
			OnTriggered();
			Hide();
		}
	}

	public void Hide()
	{
		if (_hiding)
		{
			return;
		}
		_hiding = true;
		if (InfoPanelControllerClass.Obj != null)
		{
			InfoPanelControllerClass.Obj.RemovePanel(this);
		}
		Destroy(gameObject);
	}
}
