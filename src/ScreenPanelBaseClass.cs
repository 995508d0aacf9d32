using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every screen the ScreenNavigator shows. A screen initialises itself the first time it is
/// shown; the navigator then shows and hides it with SetActive and animates it through the
/// callbacks StartTransition hands back.
/// </summary>
public class ScreenPanelBaseClass : MonoBehaviour
{
	/// <summary>
	/// Add: the screen enters the stack, or is shown for the first time since it entered.
	/// Remove: it leaves the stack. Cover: a screen is pushed over it. Uncover: the screen over it
	/// is gone and it shows again.
	/// </summary>
	public enum Mode
	{
		Add,
		Remove,
		Cover,
		Uncover,
	}

#pragma warning disable 0649
	[SerializeField] protected Text _headerProperties;
	[SerializeField] protected Image _currencyBox;
	[SerializeField] protected Button _backButton;
#pragma warning restore 0649

	/// <summary>
	/// Set by a screen before it calls base.Initialise; the header shows it.
	/// </summary>
	protected string _headerTitle;
	protected bool _hasInit;

	protected virtual void Initialise()
	{
		if (_headerTitle != null && _headerProperties != null)
		{
			_headerProperties.text = _headerTitle;
		}

		if (_backButton != null)
		{
			_backButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
			_backButton.onClick.AddListener(BackButtonTriggeredHandler);
		}

		_hasInit = true;
	}

	public virtual void SetActive(bool inActive, Mode inMode)
	{
		// Active first: Initialise finds its parts with GetComponentInChildren, which skips inactive objects.
		gameObject.SetActive(inActive);
		if (inActive && !_hasInit)
		{
			Initialise();
		}
	}

	/// <summary>
	/// A screen hands back what the navigator calls while it moves (progress 0 to 1) and when it
	/// has finished; null for either means nothing to call. A plain screen just appears.
	/// </summary>
	public virtual void StartTransition(ScreenNavigator.Direction inDirection, Mode inMode, ref ScreenNavigator.OnTransitionUpdate outUpdateCallback, ref ScreenNavigator.OnTransitionComplete outCompleteCallback)
	{
		outUpdateCallback = null;
		outCompleteCallback = null;
	}

	public virtual void BackButtonTriggeredHandler()
	{
		GameController.Obj.screenNavigator.Pop();
	}
}
