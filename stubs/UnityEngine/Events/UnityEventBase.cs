// Stands in for the Unity engine's UI: the listener list shared by every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added from code are not serialised, so a copied object starts without them as in Unity.
		[NonSerialized]
		private List<Delegate> _calls;

		private List<Delegate> Calls
		{
			get
			{
				if (_calls == null)
				{
					_calls = new List<Delegate>();
				}
				return _calls;
			}
		}

		internal void AddCall(Delegate inCall)
		{
			if (inCall != null)
			{
				Calls.Add(inCall);
			}
		}

		internal void RemoveCall(Delegate inCall)
		{
			Calls.RemoveAll(inListener => inListener.Equals(inCall));
		}

		/// <summary>
		/// A copy, so listeners added or removed while the event runs take effect from the next Invoke.
		/// </summary>
		internal Delegate[] GetCalls()
		{
			return Calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			Calls.Clear();
		}
	}
}
