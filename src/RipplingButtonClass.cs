using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that plays a short ripple when tapped and only then runs its action. RippleEndEvent is a
/// public delegate field, so a caller may replace the action with = or add to it with +=.
/// </summary>
public class RipplingButtonClass : Button
{
	public delegate void RippleEndEventHandler();

	/// <summary>
	/// Runs when the ripple of a tap has finished.
	/// </summary>
	public RippleEndEventHandler RippleEndEvent;

	public const float RIPPLE_SECONDS = 0.2f;

	/// <summary>
	/// The button's label, a child that callers reach with GetComponentInChildren&lt;Text&gt;().
	/// </summary>
	[SerializeField] private Text _label;

	private IEnumerator _rippleCoroutine;

	protected override void Awake()
	{
		base.Awake();
		// Removing before adding keeps one ripple per tap when Awake runs on a copy of the button.
		onClick.RemoveListener(StartRipple);
		onClick.AddListener(StartRipple);
	}

	private void StartRipple()
	{
		// A tap during a running ripple restarts it, so the action runs once for the last tap.
		if (_rippleCoroutine != null)
		{
			StopCoroutine(_rippleCoroutine);
		}
		if (isActiveAndEnabled)
		{
			StartCoroutine(_rippleCoroutine = Ripple());
		}
		else
		{
			_rippleCoroutine = null;
			RaiseRippleEnd();
		}
	}

	private IEnumerator Ripple()
	{
		yield return new WaitForSecondsRealtime(RIPPLE_SECONDS);
		_rippleCoroutine = null;
		RaiseRippleEnd();
	}

	private void RaiseRippleEnd()
	{
		if (RippleEndEvent != null)
		{
			RippleEndEvent();
		}
	}

	protected override void OnDisable()
	{
		// A button hidden mid-ripple drops the tap, as its coroutine stops with it.
		_rippleCoroutine = null;
		base.OnDisable();
	}
}
