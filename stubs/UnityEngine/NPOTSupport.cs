// Stands in for the Unity engine: how far textures whose sides are not powers of two are supported.
namespace UnityEngine
{
	public enum NPOTSupport
	{
		Full = 2,
	}
}
