// Stands in for the Unity engine: the kinds of device.
namespace UnityEngine
{
	public enum DeviceType
	{
		Handheld = 1,
	}
}
