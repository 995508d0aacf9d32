// Stands in for the Unity engine: the base of every engine object; a destroyed object equals null.

namespace UnityEngine
{
	public class Object
	{
		private static int _lastInstanceId;

		private int _instanceId;
		private string _name = "";

		/// <summary>Set once the object is gone; from then on it compares equal to null.</summary>
		internal bool IsDestroyed;

		/// <summary>Set by Destroy; the object goes at the end of the frame.</summary>
		internal bool IsDestroyPending;

		public Object()
		{
			_instanceId = System.Threading.Interlocked.Increment(ref _lastInstanceId);
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return _name;
		}

		internal virtual void SetName(string inName)
		{
			_name = inName ?? "";
		}

		/// <summary>A copy of an asset: its fields copied, a new identity.</summary>
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy._instanceId = System.Threading.Interlocked.Increment(ref _lastInstanceId);
			copy.IsDestroyed = false;
			copy.IsDestroyPending = false;
			return copy;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if (otherObject == null && other != null && !(other is Object))
			{
				return false;
			}
			return CompareObjects(this, otherObject);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !CompareObjects(exists, null);
		}

		private static bool CompareObjects(Object inLeft, Object inRight)
		{
			bool leftNull = (object)inLeft == null;
			bool rightNull = (object)inRight == null;
			if (leftNull && rightNull)
			{
				return true;
			}
			if (rightNull)
			{
				return inLeft.IsDestroyed;
			}
			if (leftNull)
			{
				return inRight.IsDestroyed;
			}
			return ReferenceEquals(inLeft, inRight);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent);
		}

		/// <summary>Marks the object for destruction at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			EngineLoop.MarkForDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			Component component = target as Component;
			if ((object)component != null)
			{
				gameObject = component.gameObject;
			}
			if (gameObject == null)
			{
				return;
			}
			if (gameObject.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(gameObject);
		}
	}
}
