// Stands in for the Unity engine: GameObject, a named node of the scene tree that carries components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private readonly List<Component> _components = new List<Component>();
		private Transform _transform;
		private bool _activeSelf = true;

		/// <summary>The scene that holds this object while it is a root; children take their root's.</summary>
		internal SceneManager.SceneData RootScene;

		/// <summary>A prefab or bundle asset: in no scene and never active in the hierarchy.</summary>
		internal bool IsAsset;

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type componentType in components)
			{
				AddComponent(componentType);
			}
		}

		internal GameObject(string inName, bool inIsAsset)
		{
			this.name = inName;
			IsAsset = inIsAsset;
			// Every object carries a RectTransform here, so UI code finds one whatever made the object.
			_transform = new RectTransform();
			_transform.Attach(this);
			_components.Add(_transform);
			EngineLoop.Register(this);
			if (!inIsAsset)
			{
				SceneManager.AddRoot(this, null);
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || IsDestroyed)
				{
					return false;
				}
				Transform parent = _transform.parent;
				if ((object)parent == null)
				{
					return !IsAsset;
				}
				return parent.gameObject.activeInHierarchy;
			}
		}

		internal List<Component> ComponentList
		{
			get { return _components; }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || IsDestroyed)
			{
				return;
			}
			_activeSelf = value;
			EngineLoop.RefreshActivity(this);
		}

		internal void SetActiveSilently(bool inActive)
		{
			_activeSelf = inActive;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return AddComponentInternal(componentType, null, true);
		}

		/// <summary>
		/// Adds a component; serialised fields the code left empty get placeholders (inChain: the types
		/// of the placeholders being built), then Awake and OnEnable run when the object is active.
		/// </summary>
		internal Component AddComponentInternal(Type inType, List<Type> inChain, bool inWire)
		{
			if (inType == null || !typeof(Component).IsAssignableFrom(inType) || inType.IsAbstract || inType == typeof(Component) || inType == typeof(Behaviour) || inType == typeof(MonoBehaviour))
			{
				Debug.LogError("AddComponent asking for invalid type " + inType);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(inType))
			{
				return _transform;
			}
			foreach (RequireComponent required in inType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type a RequireComponent names is added here. Unity adds every
				// type the attribute lists, up to three.
				if (GetComponent(required.m_Type0) == null)
				{
					AddComponentInternal(required.m_Type0, inChain, inWire);
				}
			}
			Component component = Component.Create(inType, this);
			_components.Add(component);
			EngineLoop.Register(component);
			if (inWire)
			{
				List<Type> chain = inChain == null ? new List<Type>() : new List<Type>(inChain);
				chain.Add(inType);
				Placeholders.Wire(component, chain);
			}
			if (activeInHierarchy)
			{
				EngineLoop.RefreshComponent(component as MonoBehaviour, true);
			}
			return component;
		}

		internal void RemoveComponent(Component inComponent)
		{
			_components.Remove(inComponent);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>
		/// A type that is neither a Component nor an interface gives null in this stub, unlike
		/// Unity, which throws an ArgumentException.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component component in _components)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		private void CollectComponents<T>(Type inType, List<T> outResult)
		{
			foreach (Component component in _components)
			{
				if (inType.IsInstanceOfType(component))
				{
					outResult.Add((T)(object)component);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)FindInChildren(typeof(T), includeInactive);
		}

		private Component FindInChildren(Type inType, bool inIncludeInactive)
		{
			if (inIncludeInactive || activeInHierarchy)
			{
				Component component = GetComponent(inType);
				if (component != null)
				{
					return component;
				}
				foreach (Transform child in _transform.ChildList)
				{
					component = child.gameObject.FindInChildren(inType, inIncludeInactive);
					if (component != null)
					{
						return component;
					}
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(typeof(T), includeInactive, result);
			return result.ToArray();
		}

		private void CollectInChildren<T>(Type inType, bool inIncludeInactive, List<T> outResult)
		{
			if (!inIncludeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectComponents(inType, outResult);
			foreach (Transform child in _transform.ChildList)
			{
				child.gameObject.CollectInChildren(inType, inIncludeInactive, outResult);
			}
		}
	}
}
