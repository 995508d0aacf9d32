// Stands in for the Unity engine's UI: the UnityAction delegates that UnityEvent listeners take.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);
}
