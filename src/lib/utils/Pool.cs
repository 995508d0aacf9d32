using System.Collections.Generic;

namespace lib.utils
{
	/// <summary>
	/// Keeps objects for reuse: Add registers an object in use, Release and ReleaseAll hand objects
	/// back, and Get returns a released one (marking it in use), or null when none is free.
	/// </summary>
	public class Pool<T> where T : class
	{
		private List<T> _inUse = new List<T>();
		private List<T> _free = new List<T>();

		public T Get()
		{
			while (_free.Count > 0)
			{
				T item = _free[_free.Count - 1];
				_free.RemoveAt(_free.Count - 1);

				// A destroyed engine object is dropped rather than handed out again.
				UnityEngine.Object engineObject = item as UnityEngine.Object;
				if (item is UnityEngine.Object && engineObject == null)
				{
					continue;
				}

				_inUse.Add(item);
				return item;
			}
			return null;
		}

		public void Add(T inItem)
		{
			_inUse.Add(inItem);
		}

		public void Release(T inItem)
		{
			if (_inUse.Remove(inItem))
			{
				_free.Add(inItem);
			}
		}

		public void ReleaseAll()
		{
			_free.AddRange(_inUse);
			_inUse.Clear();
		}
	}
}
