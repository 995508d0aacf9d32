// Stands in for the Unity engine: RectTransform, a Transform with a rectangle.
namespace UnityEngine
{
	/// <summary>Nothing here moves the anchors, so they stay at the parent's centre with the pivot: the rectangle is the size, centred.</summary>
	public sealed class RectTransform : Transform
	{
		private Vector2 _sizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta
		{
			get { return _sizeDelta; }
			set { _sizeDelta = value; }
		}

		public Rect rect
		{
			get { return new Rect(-0.5f * _sizeDelta.x, -0.5f * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y); }
		}
	}
}
