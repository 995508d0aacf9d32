// Stands in for the Unity engine's UI: the canvas under which UI elements sit (nothing is drawn).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;

		public RenderMode renderMode
		{
			get { return _renderMode; }
			set { _renderMode = value; }
		}

		/// <summary>
		/// The scene would wire the main camera here.
		/// </summary>
		public Camera worldCamera
		{
			get { return Camera.main; }
		}
	}
}
