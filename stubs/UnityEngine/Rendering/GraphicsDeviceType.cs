// Stands in for the Unity engine: the graphics APIs a device can use.
namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Null = 4,
	}
}
