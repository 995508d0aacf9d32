// Stands in for the Unity engine's UI: keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;

		private readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		/// <summary>
		/// Unity throws for a toggle outside the group; this stub accepts any.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in _toggles.ToArray())
			{
				if (other != toggle)
				{
					other.isOn = false;
				}
			}
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!_toggles.Contains(toggle))
			{
				_toggles.Add(toggle);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		public bool AnyTogglesOn()
		{
			return _toggles.Exists(inToggle => inToggle.isOn);
		}
	}
}
