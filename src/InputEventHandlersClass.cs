using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the touches of the frame into pond input: while the pond screen is up and the pond runs,
/// a finger on the water (not on a button) sends the player's fish there. It also converts screen
/// points to pond units (the internal screen size, centred, y up) for both ponds.
/// </summary>
public static class InputEventHandlersClass
{
	private static readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();

	public static void FrameUpdate_ProcessTouch()
	{
		PondClass pond = PondClass.Obj;
		if (pond == null || PondClass.Paused || !pond.isActiveAndEnabled || Input.touchCount == 0)
		{
			return;
		}
		GameController controller = GameController.Obj;
		if (controller == null || !(controller.screenNavigator.activeScreen is ScreenPondClass))
		{
			return;
		}
		Touch touch = Input.GetTouch(0);
		if ((touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) && !IsPointerOverUI(touch.position))
		{
			pond.TouchAt(ScreenToPond(touch.position));
		}
	}

	/// <summary>
	/// Pond units of a screen point: the internal screen size, the origin at the screen's centre.
	/// </summary>
	public static Vector2 ScreenToPond(Vector2 inScreenPosition)
	{
		float unitsPerPixel = Screen.height > 0 ? (float)DeviceDetailsClass.Obj.InternalHeight / Screen.height : 1f;
		return new Vector2((inScreenPosition.x - Screen.width * 0.5f) * unitsPerPixel, (inScreenPosition.y - Screen.height * 0.5f) * unitsPerPixel);
	}

	/// <summary>
	/// Whether a user interface object lies under the screen point.
	/// </summary>
	public static bool IsPointerOverUI(Vector2 inScreenPosition)
	{
		EventSystem eventSystem = EventSystem.current;
		if (eventSystem == null)
		{
			return false;
		}
		PointerEventData pointer = new PointerEventData(eventSystem);
		pointer.position = inScreenPosition;
		_raycastResults.Clear();
		eventSystem.RaycastAll(pointer, _raycastResults);
		return _raycastResults.Count > 0;
	}
}
