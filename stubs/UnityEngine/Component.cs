// Stands in for the Unity engine: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic]
		private static GameObject _constructingFor;

		private GameObject _gameObject;

		/// <summary>
		/// Unlike Unity, which throws when a MonoBehaviour constructor or field initializer reads
		/// gameObject or transform, this stub lets constructors use them.
		/// </summary>
		public Component()
		{
			// Set while AddComponent or Instantiate builds the component, so constructors already see their object.
			_gameObject = _constructingFor;
		}

		internal static Component Create(Type inType, GameObject inGameObject)
		{
			GameObject previous = _constructingFor;
			_constructingFor = inGameObject;
			try
			{
				Component component = (Component)Activator.CreateInstance(inType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions, null, null, null);
				component.Attach(inGameObject);
				return component;
			}
			finally
			{
				_constructingFor = previous;
			}
		}

		internal void Attach(GameObject inGameObject)
		{
			_gameObject = inGameObject;
		}

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return (object)_gameObject == null ? null : _gameObject.transform; }
		}

		internal override string GetName()
		{
			return (object)_gameObject == null ? base.GetName() : _gameObject.name;
		}

		internal override void SetName(string inName)
		{
			if ((object)_gameObject == null)
			{
				base.SetName(inName);
			}
			else
			{
				_gameObject.name = inName;
			}
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			// On a destroyed behaviour this stub just stores the value and calls neither OnEnable
			// nor OnDisable, whereas Unity throws a MissingReferenceException.
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				if (!IsDestroyed)
				{
					EngineLoop.RefreshComponent(this as MonoBehaviour, false);
				}
			}
		}

		internal void SetEnabledSilently(bool inEnabled)
		{
			_enabled = inEnabled;
		}

		public bool isActiveAndEnabled
		{
			get
			{
				return _enabled && !IsDestroyed && gameObject.activeInHierarchy;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool Awoken;
		internal bool Started;
		internal bool OnEnableCalled;
		internal bool OnDestroyCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}
