using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using lib.locale;

/// <summary>
/// Keeps the stack of screens; the top one is the active screen. Pushing a screen covers the one
/// under it (a popup opens over it instead), popping uncovers it again. Each change runs the
/// screens' transitions over TRANSITION_SECONDS, and a new change first finishes any transition
/// still running.
/// </summary>
public class ScreenNavigator : MonoBehaviour
{
	/// <summary>
	/// FORWARD: the screen is coming into view. Out: it is going out of view.
	/// </summary>
	public enum Direction
	{
		FORWARD,
		Out,
	}

	public delegate void OnTransitionUpdate(float inProgress);
	public delegate void OnTransitionComplete(Direction inDirection, ScreenPanelBaseClass.Mode inMode);

	private const float TRANSITION_SECONDS = 0.3f;

	private class Transition
	{
		public ScreenPanelBaseClass Screen;
		public Direction TransitionDirection;
		public ScreenPanelBaseClass.Mode TransitionMode;
		public OnTransitionUpdate UpdateCallback;
		public OnTransitionComplete CompleteCallback;
	}

	private List<ScreenPanelBaseClass> _stack = new List<ScreenPanelBaseClass>();
	/// <summary>
	/// The screens of the stack that have been shown since they entered it.
	/// </summary>
	private List<ScreenPanelBaseClass> _shown = new List<ScreenPanelBaseClass>();
	private List<Transition> _transitions = new List<Transition>();
	private float _transitionTime;

	public ScreenPanelBaseClass activeScreen
	{
		get { return _stack.Count > 0 ? _stack[_stack.Count - 1] : null; }
	}

	public bool IsInTransition
	{
		get { return _transitions.Count > 0; }
	}

	public T GetScreen<T>() where T : MonoBehaviour
	{
		return GameController.Obj.GetScreen<T>();
	}

	public bool IsInStack(ScreenPanelBaseClass inScreen)
	{
		return inScreen != null && _stack.Contains(inScreen);
	}

	public void Push(Type inScreenType)
	{
		PushScreen(GameController.Obj.GetScreen(inScreenType));
	}

	public void PushScreen(ScreenPanelBaseClass inScreen)
	{
		if (inScreen == activeScreen)
		{
			return;
		}
		FinishTransitions();

		if (_stack.Contains(inScreen))
		{
			Remove(inScreen);
			FinishTransitions();
		}

		_stack.Add(inScreen);
		ShowScreensFromTop();
	}

	/// <summary>
	/// Back: the active screen leaves and the one under it shows again. The last screen stays.
	/// </summary>
	public void Pop()
	{
		if (_stack.Count > 1)
		{
			Remove(activeScreen);
		}
	}

	/// <summary>
	/// Takes a screen out of the stack wherever it is.
	/// </summary>
	public void Remove(ScreenPanelBaseClass inScreen)
	{
		if (!_stack.Contains(inScreen))
		{
			return;
		}
		FinishTransitions();

		_stack.Remove(inScreen);
		if (_shown.Contains(inScreen))
		{
			_shown.Remove(inScreen);
			Hide(inScreen, ScreenPanelBaseClass.Mode.Remove);
		}

		// A screen taken from under a popup uncovers the one below it too.
		ShowScreensFromTop();
	}

	/// <summary>
	/// Makes the stack exactly these screens, the last one on top. Screens that are no longer in it
	/// leave; the new top shows if it is not showing already.
	/// </summary>
	public void RewriteStack(params Type[] inScreenTypes)
	{
		FinishTransitions();

		List<ScreenPanelBaseClass> newStack = new List<ScreenPanelBaseClass>();
		for (int i = 0; i < inScreenTypes.Length; i++)
		{
			newStack.Add(GameController.Obj.GetScreen(inScreenTypes[i]));
		}

		for (int i = _stack.Count - 1; i >= 0; i--)
		{
			ScreenPanelBaseClass screen = _stack[i];
			if (!newStack.Contains(screen) && _shown.Contains(screen))
			{
				_shown.Remove(screen);
				Hide(screen, ScreenPanelBaseClass.Mode.Remove);
			}
		}

		_stack = newStack;
		for (int i = _shown.Count - 1; i >= 0; i--)
		{
			if (!_stack.Contains(_shown[i]))
			{
				_shown.RemoveAt(i);
			}
		}
		ShowScreensFromTop();
	}

	public void ShowNoInternetReachabilityAlert(UnityAction inOkHandler = null)
	{
		AlertManager.ShowAlertOk(Loc.T("There is no internet connection at the moment. Please try again when you have a connection.", "IDS_NO_INTERNET_CONNECTION_MESSAGE"),
			Loc.T("No connection", "IDS_NO_INTERNET_CONNECTION_TITLE"), AlertClass.Type.ALERT_STOP, inOkHandler);
	}

	/// <summary>
	/// Shows the top screen and, while it is a popup, the screens under it down to the first full
	/// screen. Every other screen of the stack is hidden.
	/// </summary>
	private void ShowScreensFromTop()
	{
		bool covered = false;
		for (int i = _stack.Count - 1; i >= 0; i--)
		{
			ScreenPanelBaseClass screen = _stack[i];
			bool visible = screen.gameObject.activeSelf;
			if (!covered && !visible)
			{
				Reveal(screen);
			}
			else if (covered && visible)
			{
				Hide(screen, ScreenPanelBaseClass.Mode.Cover);
			}
			if (!(screen is PopupBaseClass))
			{
				covered = true;
			}
		}
	}

	private void Reveal(ScreenPanelBaseClass inScreen)
	{
		ScreenPanelBaseClass.Mode mode = ScreenPanelBaseClass.Mode.Uncover;
		if (!_shown.Contains(inScreen))
		{
			_shown.Add(inScreen);
			mode = ScreenPanelBaseClass.Mode.Add;
		}
		inScreen.transform.SetAsLastSibling();
		inScreen.SetActive(true, mode);
		StartTransition(inScreen, Direction.FORWARD, mode);
	}

	private void Hide(ScreenPanelBaseClass inScreen, ScreenPanelBaseClass.Mode inMode)
	{
		if (inScreen.gameObject.activeSelf)
		{
			StartTransition(inScreen, Direction.Out, inMode);
		}
		else
		{
			inScreen.SetActive(false, inMode);
		}
	}

	private void StartTransition(ScreenPanelBaseClass inScreen, Direction inDirection, ScreenPanelBaseClass.Mode inMode)
	{
		Transition transition = new Transition();
		transition.Screen = inScreen;
		transition.TransitionDirection = inDirection;
		transition.TransitionMode = inMode;
		inScreen.StartTransition(inDirection, inMode, ref transition.UpdateCallback, ref transition.CompleteCallback);
		_transitions.Add(transition);
		_transitionTime = 0;
	}

	private void Update()
	{
		if (_transitions.Count > 0)
		{
			_transitionTime += Time.unscaledDeltaTime;
			if (_transitionTime < TRANSITION_SECONDS)
			{
				float progress = _transitionTime / TRANSITION_SECONDS;
				for (int i = 0; i < _transitions.Count; i++)
				{
					if (_transitions[i].UpdateCallback != null)
					{
						_transitions[i].UpdateCallback(progress);
					}
				}
			}
			else
			{
				FinishTransitions();
			}
		}
	}

	/// <summary>
	/// Brings every running transition to its end: a screen going out is hidden once it is done.
	/// </summary>
	private void FinishTransitions()
	{
		List<Transition> transitions = _transitions;
		_transitions = new List<Transition>();
		for (int i = 0; i < transitions.Count; i++)
		{
			Transition transition = transitions[i];
			if (transition.UpdateCallback != null)
			{
				transition.UpdateCallback(1);
			}
			if (transition.CompleteCallback != null)
			{
				transition.CompleteCallback(transition.TransitionDirection, transition.TransitionMode);
			}
			if (transition.TransitionDirection == Direction.Out)
			{
				transition.Screen.SetActive(false, transition.TransitionMode);
			}
		}
	}
}
