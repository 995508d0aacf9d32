// Stands in for the Unity engine: touch and mouse input. A phone with no finger on it, unless a test injects touches;
// the mouse is simulated from the first touch, as Unity does on a phone.
namespace UnityEngine
{
	public static class Input
	{
		private static Touch[] _touches = new Touch[0];
		private static Vector3 _mousePosition;
		private static bool _multiTouchEnabled = true;

		/// <summary>
		/// Stand-in: the touches the device reports from now on (none when empty). The mouse position follows the
		/// first touch and stays where it was last.
		/// </summary>
		public static void SetTouches(params Touch[] inTouches)
		{
			_touches = inTouches == null ? new Touch[0] : (Touch[])inTouches.Clone();
			if (_touches.Length > 0)
			{
				Vector2 position = _touches[0].position;
				_mousePosition = new Vector3(position.x, position.y, 0f);
			}
		}

		/// <summary>
		/// For EngineLoop.Reset: no touches, mouse back at the corner.
		/// </summary>
		internal static void ResetStandIn()
		{
			_touches = new Touch[0];
			_mousePosition = new Vector3(0f, 0f, 0f);
			_multiTouchEnabled = true;
		}

		public static bool multiTouchEnabled
		{
			get { return _multiTouchEnabled; }
			set { _multiTouchEnabled = value; }
		}

		/// <summary>
		/// With multi-touch off the device reports the first finger only.
		/// </summary>
		public static int touchCount
		{
			get { return _multiTouchEnabled ? _touches.Length : System.Math.Min(_touches.Length, 1); }
		}

		public static Touch GetTouch(int inIndex)
		{
			return _touches[inIndex];
		}

		public static Vector3 mousePosition
		{
			get { return _mousePosition; }
		}

		/// <summary>
		/// Button 0 goes down as the first touch begins; a phone has no other buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int inButton)
		{
			return inButton == 0 && _touches.Length > 0 && _touches[0].phase == TouchPhase.Began;
		}
	}
}
