using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab: Get returns the T of an instance that the in-use test reports
/// free, or instantiates the prefab under the parent when all are busy. Enumerates every instance.
/// </summary>
public class PrefabPool<T> : IEnumerable<T> where T : Component
{
	private GameObject _prefab;
	private Transform _parent;
	private Func<T, bool> _isInUse;
	private List<T> _items = new List<T>();

	public PrefabPool(GameObject inPrefab, Transform inParent, Func<T, bool> inIsInUse)
	{
		_prefab = inPrefab;
		_parent = inParent;
		_isInUse = inIsInUse;
	}

	public T Get()
	{
		// Instances destroyed with their scene are forgotten.
		_items.RemoveAll(item => item == null);

		foreach (T item in _items)
		{
			if (!_isInUse(item))
			{
				return item;
			}
		}

		GameObject instance = UnityEngine.Object.Instantiate(_prefab, _parent);
		T newItem = instance.GetComponent<T>();
		_items.Add(newItem);
		return newItem;
	}

	public IEnumerator<T> GetEnumerator()
	{
		foreach (T item in _items)
		{
			if (item != null)
			{
				yield return item;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
