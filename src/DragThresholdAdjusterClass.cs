/*
 * Scales the EventSystem's pixel drag threshold by the device scale factor once at Start. Any code
 * can then swap in another value through the static instance and later put the scaled value back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragThresholdAdjusterClass : MonoBehaviour {

	public static DragThresholdAdjusterClass _obj;

	private EventSystem _eventSystem;
	private int _scaledDragThreshold;

	void Start () {
		_obj = this;

		_eventSystem = this.GetComponent<EventSystem>();
		_scaledDragThreshold = (int)(_eventSystem.pixelDragThreshold * DeviceDetailsClass.Obj.ScaleFactor);
		_eventSystem.pixelDragThreshold = _scaledDragThreshold;
	}

	public static void Override(int value) {
		if(_obj) {
			_obj._eventSystem.pixelDragThreshold = value;
		}
	}
	public static void Restore() {
		if(_obj) {
			_obj._eventSystem.pixelDragThreshold = _obj._scaledDragThreshold;
		}
	}
}
