// Stands in for the Unity engine's UI: an on/off toggle, kept exclusive by its ToggleGroup.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private ToggleGroup m_Group;

		[SerializeField]
		private bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set { SetToggleGroup(value, true); }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		/// <summary>
		/// Leaves the registered group for inGroup (keeping m_Group), and turns the others of inGroup off when on.
		/// </summary>
		private void SetToggleGroup(ToggleGroup inGroup, bool inSetMemberValue)
		{
			ToggleGroup oldGroup = m_Group;
			if (m_Group != null)
			{
				m_Group.UnregisterToggle(this);
			}
			if (inSetMemberValue)
			{
				m_Group = inGroup;
			}
			if (inGroup != null && IsActive())
			{
				inGroup.RegisterToggle(this);
			}
			if (inGroup != null && inGroup != oldGroup && isOn && IsActive())
			{
				inGroup.NotifyToggleOn(this);
			}
		}

		private void Set(bool inValue)
		{
			if (m_IsOn == inValue)
			{
				return;
			}
			m_IsOn = inValue;
			if (m_Group != null && IsActive())
			{
				// A group that may not be all off keeps its last toggle on.
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			onValueChanged.Invoke(m_IsOn);
		}
	}
}
