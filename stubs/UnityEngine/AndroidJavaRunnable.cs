// Stands in for the Unity engine: a piece of work handed to the Android side (run at once by the device stand-in).
namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();
}
