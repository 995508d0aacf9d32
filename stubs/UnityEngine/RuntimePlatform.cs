// Stands in for the Unity engine: the platforms a player can run on.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}
}
