// Stands in for the Unity engine: one finger on the screen; tests build these for Input.SetTouches.
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}
}
