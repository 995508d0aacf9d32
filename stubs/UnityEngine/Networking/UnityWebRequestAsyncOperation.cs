// Stands in for the Unity engine: the operation a coroutine yields for a sent UnityWebRequest; done when the response has arrived.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation()
		{
		}
	}
}
