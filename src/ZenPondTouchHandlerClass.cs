using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch editing of the player's own zen pond. A finger on a decoration selects the front-most one
/// under it for editing; while one is edited, one finger drags it, two fingers pinch it smaller or
/// larger and turn it, and two fingers swiped together up or down move it up or down the stack
/// past the next decoration it overlaps. The screen hears of selection and of the end of an edit
/// through the two events. Leaving the pond sends the layout to the server if it changed.
/// </summary>
public class ZenPondTouchHandlerClass
{
	public delegate void DecorationSelectedEventHandler();

	public delegate void CancelEditEventHandler();

	public static event DecorationSelectedEventHandler OnDecorationSelectedEvent;

	public static event CancelEditEventHandler OnCancelEditEvent;

	public const int ZEN_POND_DATA_VERSION = 1;
	/// <summary>
	/// Change of finger distance (as a fraction) or of angle (degrees) that makes two fingers a
	/// pinch, and the pond units they must swipe together to re-stack.
	/// </summary>
	public const float PINCH_THRESHOLD = 0.1f;
	public const float ROTATE_THRESHOLD_DEGREES = 10f;
	public const float STACK_SWIPE_DISTANCE = 40f;

	private enum TwoFingerGesture
	{
		NONE,
		PINCH_ROTATE,
		STACK,
		DONE
	}

	private static ZenPondTouchHandlerClass _obj;
	private static string _savedLayout;

	private readonly ZenPondClass _pond;
	private bool _active;

	private bool _dragging;
	private bool _ignoringTouch;
	private Vector2 _dragStartTouch;
	private Vector2 _dragStartDecoration;

	private bool _twoFingers;
	private TwoFingerGesture _gesture;
	private float _startDistance;
	private float _startAngle;
	private Vector2 _startMidPoint;
	private float _startScale;
	private float _startRotation;

	public ZenPondTouchHandlerClass(ZenPondClass inPond)
	{
		_pond = inPond;
		_obj = this;
	}

	public static bool IsEditing
	{
		get { return _obj != null && _obj._pond != null && _obj._pond.SelectedDecorationData != null; }
	}

	/// <summary>
	/// Sends the player's decoration layout to the server (version 1 of its form) when it differs
	/// from the one last sent or loaded.
	/// </summary>
	public static void TrySaveDecorationEditsToServer()
	{
		GameClass game = GameClass.Obj;
		List<ZenPondDecorationDataClass> placements = game.GameData.ZenPondDecorationPlacements;
		string layout = ZenPondDecorationDataClass.MakeServerDataFromZenPondDecorations(placements);
		if (layout != _savedLayout)
		{
			game.ServerPhp.SaveZenPondData(ZEN_POND_DATA_VERSION, layout);
			_savedLayout = layout;
		}
	}

	/// <summary>
	/// The layout the server has, as the player's pond was filled from it.
	/// </summary>
	public static void RememberSavedLayout(List<ZenPondDecorationDataClass> inPlacements)
	{
		_savedLayout = ZenPondDecorationDataClass.MakeServerDataFromZenPondDecorations(inPlacements);
	}

	public static void RaiseDecorationSelected()
	{
		if (OnDecorationSelectedEvent != null)
		{
			OnDecorationSelectedEvent();
		}
	}

	public static void RaiseCancelEdit()
	{
		if (OnCancelEditEvent != null)
		{
			OnCancelEditEvent();
		}
	}

	/// <summary>
	/// The game keeps multi-touch off; the pond's two-finger gestures need it while it takes touches.
	/// </summary>
	public void SetActive(bool inActive)
	{
		_active = inActive;
		Input.multiTouchEnabled = inActive;
		ResetGestures();
	}

	/// <summary>
	/// Reads this frame's touches; only the player's own pond takes them.
	/// </summary>
	public void ProcessTouches()
	{
		if (!_active || !ScreenZenPondClass.IsInUserPond || Input.touchCount == 0)
		{
			ResetGestures();
			return;
		}

		ZenPondDecorationClass selected = _pond.SelectedDecoration;
		if (Input.touchCount >= 2)
		{
			_dragging = false;
			if (selected != null && !_ignoringTouch)
			{
				TwoFingerUpdate(selected, Input.GetTouch(0), Input.GetTouch(1));
			}
			return;
		}
		_twoFingers = false;

		Touch touch = Input.GetTouch(0);
		Vector2 point = ToPondPoint(touch.position);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				_ignoringTouch = InputEventHandlersClass.IsPointerOverUI(touch.position);
				if (_ignoringTouch)
				{
					break;
				}
				if (selected == null)
				{
					Transform nearest = ZenPondDecorationManagerClass.GetNearestDecorationFromPosition(_pond.transform.TransformPoint(new Vector3(point.x, point.y, 0f)));
					if (nearest != null)
					{
						selected = nearest.GetComponent<ZenPondDecorationClass>();
						_pond.SelectDecoration(selected);
					}
				}
				if (selected != null)
				{
					_dragging = true;
					_dragStartTouch = point;
					_dragStartDecoration = new Vector2(selected.Data.x, selected.Data.y);
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (_dragging && selected != null)
				{
					Vector2 half = ZenPondClass.HalfSize;
					selected.x = Mathf.Clamp(_dragStartDecoration.x + point.x - _dragStartTouch.x, -half.x, half.x);
					selected.y = Mathf.Clamp(_dragStartDecoration.y + point.y - _dragStartTouch.y, -half.y, half.y);
				}
				break;
			default:
				_dragging = false;
				_ignoringTouch = false;
				break;
		}
	}

	private void TwoFingerUpdate(ZenPondDecorationClass inSelected, Touch inFirst, Touch inSecond)
	{
		Vector2 first = ToPondPoint(inFirst.position);
		Vector2 second = ToPondPoint(inSecond.position);
		Vector2 between = second - first;
		float distance = between.magnitude;
		float angle = Mathf.Atan2(between.y, between.x) * Mathf.Rad2Deg;
		Vector2 midPoint = (first + second) * 0.5f;

		if (!_twoFingers || inFirst.phase == TouchPhase.Began || inSecond.phase == TouchPhase.Began)
		{
			_twoFingers = true;
			_gesture = TwoFingerGesture.NONE;
			_startDistance = Mathf.Max(distance, 1f);
			_startAngle = angle;
			_startMidPoint = midPoint;
			_startScale = inSelected.Data.scale;
			_startRotation = inSelected.Data.rotationInDegrees;
			return;
		}

		float scaleRatio = distance / _startDistance;
		float turn = ((angle - _startAngle) % 360f + 540f) % 360f - 180f;
		Vector2 swipe = midPoint - _startMidPoint;
		if (_gesture == TwoFingerGesture.NONE)
		{
			if (Mathf.Abs(scaleRatio - 1f) > PINCH_THRESHOLD || Mathf.Abs(turn) > ROTATE_THRESHOLD_DEGREES)
			{
				_gesture = TwoFingerGesture.PINCH_ROTATE;
			}
			else if (Mathf.Abs(swipe.y) > STACK_SWIPE_DISTANCE && Mathf.Abs(swipe.y) > Mathf.Abs(swipe.x))
			{
				_gesture = TwoFingerGesture.STACK;
			}
		}

		if (_gesture == TwoFingerGesture.PINCH_ROTATE)
		{
			inSelected.scaleXY = Mathf.Clamp(_startScale * scaleRatio, 0.7f, 1f);
			inSelected.rotationDegrees = ((_startRotation + turn) % 360f + 360f) % 360f;
		}
		else if (_gesture == TwoFingerGesture.STACK)
		{
			if (swipe.y > 0f)
			{
				ZenPondDecorationManagerClass.MoveDecorationUp(inSelected);
			}
			else
			{
				ZenPondDecorationManagerClass.MoveDecorationDown(inSelected);
			}
			_gesture = TwoFingerGesture.DONE;
		}
	}

	/// <summary>
	/// A screen point in the pond's own units.
	/// </summary>
	private static Vector2 ToPondPoint(Vector2 inScreenPosition)
	{
		return InputEventHandlersClass.ScreenToPond(inScreenPosition);
	}

	private void ResetGestures()
	{
		_dragging = false;
		_twoFingers = false;
		_ignoringTouch = false;
		_gesture = TwoFingerGesture.NONE;
	}
}
