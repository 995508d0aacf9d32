// Stands in for the Unity engine's UI: the data every event-system event carries.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem _eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			_eventSystem = eventSystem;
		}
	}
}
