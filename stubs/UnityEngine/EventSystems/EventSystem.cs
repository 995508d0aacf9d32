// Stands in for the Unity engine's UI: the event system; with nothing drawn, its raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

		[SerializeField]
		private int m_DragThreshold = 10;

		/// <summary>
		/// The first enabled event system. A scene carries one, so the stand-in makes one when there is none.
		/// </summary>
		public static EventSystem current
		{
			get
			{
				if (_eventSystems.Count == 0)
				{
					GameObject eventSystemObject = new GameObject("EventSystem");
					DontDestroyOnLoad(eventSystemObject);
					EventSystem eventSystem = eventSystemObject.AddComponent<EventSystem>();
					if (!_eventSystems.Contains(eventSystem))
					{
						_eventSystems.Add(eventSystem);
					}
				}
				return _eventSystems[0];
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		internal static void ResetStandIn()
		{
			_eventSystems.Clear();
		}

		/// <summary>
		/// Nothing is drawn, so no pointer hits anything.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!_eventSystems.Contains(this))
			{
				_eventSystems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			_eventSystems.Remove(this);
			base.OnDisable();
		}
	}
}
