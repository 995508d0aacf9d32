/*
 * Base for list rows. It holds the row's data, makes sure a CanvasGroup exists, hooks the generic
 * click handler and fades with a single reused Tween. Setting Data initialises the row on first
 * use and then calls RunTimeReset, which subclasses override to draw their data.
 */
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

public class ListItemBaseClass : EasyMonoBehaviour
{
	[SerializeField]
	protected RewardsPanelClass _rewardsPanel;

	protected ListItemDataBaseClass _data;

	protected Button _button;
	protected const float FADEDELAY = 0.2f;
	private Tween _alphaTween;
	private bool _hasInit;

	public virtual void Initialise()
	{
		// FadeIn, FadeOut and OnDisable all rely on a CanvasGroup, so one is added if missing.
		if (gameObject.GetComponent<CanvasGroup>() == null)
		{
			gameObject.AddComponent<CanvasGroup>();
		}
		alpha = 0;
		_button = GetComponent<Button>();
		if (_button != null)
		{
			// Removing before adding keeps exactly one listener when Initialise runs more than
			// once.
			_button.onClick.RemoveListener(GameController.Obj.GenericButtonClickHandler);
			_button.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
		}
		_hasInit = true;
	}

	public virtual void RunTimeReset()
	{
	}

	public ListItemDataBaseClass Data
	{
		set
		{
			// Setting the same reference does not redraw. Setting null clears the data without
			// calling RunTimeReset, so the old display stays.
			if (value == _data)
			{
				return;
			}

			_data = value;
			if (_data != null)
			{
				if (!_hasInit)
				{
					Initialise();
				}
				RunTimeReset();
			}
		}
		get { return _data; }
	}

	public Button.ButtonClickedEvent ButtonEvent
	{
		get { return _button.onClick; }
	}

	public override float alpha
	{
		get { return base.alpha; }
		set { base.alpha = value; }
	}

	public virtual void FadeIn()
	{
		FadeTo(1);
		GetComponent<CanvasGroup>().interactable = true;
	}

	public virtual void FadeOut()
	{
		FadeTo(0);
		GetComponent<CanvasGroup>().interactable = false;
	}

	public virtual void StopFading()
	{
		if (_alphaTween != null)
		{
			_alphaTween.Deactivate();
		}
	}

	protected void FadeTo(float inValue)
	{
		if (_alphaTween == null)
		{
			// The first fade creates the tween, and later fades reset and reuse it.
			_alphaTween = new Tween(this, FADEDELAY, Common.Transitions.LINEAR, true);
		}
		else
		{
			_alphaTween.RunTimeReset(this, FADEDELAY, Common.Transitions.LINEAR);
		}
		_alphaTween.fadeTo(inValue);
		_alphaTween.Activate();
	}

	protected virtual void OnDisable()
	{
		StopFading();
		// After a disable the row is transparent and not interactive until FadeIn runs.
		alpha = 0;
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup != null)
		{
			canvasGroup.interactable = false;
		}
	}
}
