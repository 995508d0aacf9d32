// Stands in for the Unity engine: a download handler that keeps the whole body in memory.
namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
