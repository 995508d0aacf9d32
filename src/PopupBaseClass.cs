using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen that opens over the current one. Show pushes it on the navigator and StartHide takes
/// it off; it fades in and out, and its buttons only take taps while it is fully shown.
/// </summary>
public class PopupBaseClass : ScreenPanelBaseClass
{
#pragma warning disable 0649
	[SerializeField] protected Text _title;
#pragma warning restore 0649

	/// <summary>
	/// Filled by a popup before it calls base.Initialise.
	/// </summary>
	protected List<Button> _buttonList = new List<Button>();

	private CanvasGroup _canvasGroup;

	protected override void Initialise()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		if (_canvasGroup == null)
		{
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		base.Initialise();

		for (int i = 0; i < _buttonList.Count; i++)
		{
			_buttonList[i].onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
		}
	}

	/// <summary>
	/// Showing an open popup again does nothing.
	/// </summary>
	public virtual void Show()
	{
		ScreenNavigator navigator = GameController.Obj.screenNavigator;
		if (!navigator.IsInStack(this))
		{
			navigator.PushScreen(this);
		}
	}

	public virtual void StartHide()
	{
		GameController.Obj.screenNavigator.Remove(this);
	}

	public override void BackButtonTriggeredHandler()
	{
		StartHide();
	}

	protected virtual void OnFadeInComplete()
	{
		SetButtonsInteractable(true);
	}

	protected virtual void OnFadeOutComplete(Mode inMode)
	{
	}

	public override void StartTransition(ScreenNavigator.Direction inDirection, Mode inMode, ref ScreenNavigator.OnTransitionUpdate outUpdateCallback, ref ScreenNavigator.OnTransitionComplete outCompleteCallback)
	{
		SetButtonsInteractable(false);
		if (inDirection == ScreenNavigator.Direction.FORWARD)
		{
			_canvasGroup.alpha = 0;
			outUpdateCallback = FadeInUpdate;
		}
		else
		{
			outUpdateCallback = FadeOutUpdate;
		}
		outCompleteCallback = FadeCompleteHandler;
	}

	private void FadeInUpdate(float inProgress)
	{
		_canvasGroup.alpha = inProgress;
	}

	private void FadeOutUpdate(float inProgress)
	{
		_canvasGroup.alpha = 1 - inProgress;
	}

	private void FadeCompleteHandler(ScreenNavigator.Direction inDirection, Mode inMode)
	{
		if (inDirection == ScreenNavigator.Direction.FORWARD)
		{
			OnFadeInComplete();
		}
		else
		{
			OnFadeOutComplete(inMode);
		}
	}

	private void SetButtonsInteractable(bool inInteractable)
	{
		for (int i = 0; i < _buttonList.Count; i++)
		{
			_buttonList[i].interactable = inInteractable;
		}
	}
}
