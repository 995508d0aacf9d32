using UnityEngine.Events;

/// <summary>
/// One button of an alert: its label, what it does, and whether it is the cancel button.
/// </summary>
public class ButtonSpecifier
{
	public string Label;
	public UnityAction Action;
	public bool IsCancel;

	public ButtonSpecifier(string inLabel, UnityAction inAction, bool inIsCancel = false)
	{
		Label = inLabel;
		Action = inAction;
		IsCancel = inIsCancel;
	}
}
