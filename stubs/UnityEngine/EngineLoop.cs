// Stands in for the Unity engine: the player loop (stand-in only API), the object registry and the lifecycle messages.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private enum Message
		{
			Awake,
			OnEnable,
			Start,
			Update,
			LateUpdate,
			OnDisable,
			OnDestroy
		}

		private static readonly List<GameObject> _gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> _pendingDestroy = new List<Object>();
		private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
		private static readonly Dictionary<Type, MethodInfo[]> _messages = new Dictionary<Type, MethodInfo[]>();

		/// <summary>
		/// Runs one frame: time advances, posted actions run, scene loads finish, then Start, Update,
		/// coroutines, LateUpdate, end-of-frame coroutines and the pending Destroy calls.
		/// </summary>
		public static void RunFrame(float inDeltaTime)
		{
			Time.Advance(inDeltaTime);
			// Actions posted while these run wait for the next frame.
			Action action;
			for (int count = _posted.Count; count > 0 && _posted.TryDequeue(out action); count--)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			SceneManager.FinishPendingLoads();
			RunStarts();
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (behaviour.Started && behaviour.OnEnableCalled && !behaviour.IsDestroyed)
				{
					Call(behaviour, Message.Update);
				}
			}
			Coroutines.RunPhase(false);
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (behaviour.Started && behaviour.OnEnableCalled && !behaviour.IsDestroyed)
				{
					Call(behaviour, Message.LateUpdate);
				}
			}
			Coroutines.RunPhase(true);
			for (int i = 0; i < _pendingDestroy.Count; i++)
			{
				DestroyNow(_pendingDestroy[i]);
			}
			_pendingDestroy.Clear();
			_gameObjects.RemoveAll(inGameObject => inGameObject.IsDestroyed);
			_behaviours.RemoveAll(inBehaviour => inBehaviour.IsDestroyed);
		}

		/// <summary>Queues an action from any thread; it runs on the loop at the start of the next frame.</summary>
		public static void Post(Action inAction)
		{
			if (inAction != null)
			{
				_posted.Enqueue(inAction);
			}
		}

		/// <summary>
		/// For tests: destroys every object at once (OnDisable and OnDestroy are called), stops the
		/// coroutines, drops posted actions, scenes and loaded assets, and sets the clock back to zero.
		/// </summary>
		public static void Reset()
		{
			// OnDestroy may make new objects; they go too.
			for (int pass = 0; pass < 10 && _gameObjects.Count > 0; pass++)
			{
				GameObject[] gameObjects = _gameObjects.ToArray();
				_gameObjects.Clear();
				foreach (GameObject gameObject in gameObjects)
				{
					if (!gameObject.IsDestroyed && (object)gameObject.transform.parent == null)
					{
						DestroyNow(gameObject);
					}
				}
				foreach (GameObject gameObject in gameObjects)
				{
					DestroyNow(gameObject);
				}
			}
			_gameObjects.Clear();
			_behaviours.Clear();
			_pendingDestroy.Clear();
			Action dropped;
			while (_posted.TryDequeue(out dropped))
			{
			}
			Coroutines.ResetStandIn();
			SceneManager.ResetStandIn();
			Resources.ResetStandIn();
			AssetBundle.ResetStandIn();
			Time.ResetStandIn();
			Application.ResetStandIn();
			PlayerPrefs.ResetStandIn();
			Input.ResetStandIn();
			EventSystem.ResetStandIn();
		}

		internal static void Register(GameObject inGameObject)
		{
			_gameObjects.Add(inGameObject);
		}

		internal static void Register(Component inComponent)
		{
			MonoBehaviour behaviour = inComponent as MonoBehaviour;
			if ((object)behaviour != null)
			{
				_behaviours.Add(behaviour);
			}
		}

		private static void RunStarts()
		{
			// Components enabled by another's Start are started in the same frame, before any Update.
			bool startedAny = true;
			for (int pass = 0; startedAny && pass < 100; pass++)
			{
				startedAny = false;
				foreach (MonoBehaviour behaviour in _behaviours.ToArray())
				{
					if (!behaviour.Started && behaviour.OnEnableCalled && !behaviour.IsDestroyed)
					{
						behaviour.Started = true;
						startedAny = true;
						IEnumerator routine = Call(behaviour, Message.Start) as IEnumerator;
						if (routine != null && behaviour.gameObject.activeInHierarchy)
						{
							behaviour.StartCoroutine(routine);
						}
					}
				}
			}
		}

		/// <summary>Brings every behaviour under the object in line with its activity.</summary>
		internal static void RefreshActivity(GameObject inGameObject)
		{
			foreach (Component component in inGameObject.ComponentList.ToArray())
			{
				RefreshComponent(component as MonoBehaviour, false);
			}
			foreach (Transform child in inGameObject.transform.ChildList.ToArray())
			{
				RefreshActivity(child.gameObject);
			}
		}

		/// <summary>
		/// Awake the first time the object is active; OnEnable or OnDisable when active-and-enabled
		/// changes; coroutines stop when the object is inactive.
		/// </summary>
		internal static void RefreshComponent(MonoBehaviour inBehaviour, bool inIsNew)
		{
			if ((object)inBehaviour == null || inBehaviour.IsDestroyed || inBehaviour.OnDestroyCalled)
			{
				return;
			}
			bool active = inBehaviour.gameObject.activeInHierarchy;
			if (active && !inBehaviour.Awoken)
			{
				inBehaviour.Awoken = true;
				Call(inBehaviour, Message.Awake);
				if (inBehaviour.IsDestroyed)
				{
					return;
				}
				active = inBehaviour.gameObject.activeInHierarchy;
			}
			bool wanted = active && inBehaviour.enabled && inBehaviour.Awoken;
			if (wanted && !inBehaviour.OnEnableCalled)
			{
				inBehaviour.OnEnableCalled = true;
				Call(inBehaviour, Message.OnEnable);
			}
			else if (!wanted && inBehaviour.OnEnableCalled)
			{
				inBehaviour.OnEnableCalled = false;
				Call(inBehaviour, Message.OnDisable);
			}
			if (!active)
			{
				Coroutines.StopAll(inBehaviour);
			}
		}

		internal static void MarkForDestroy(Object inObject)
		{
			if ((object)inObject == null || inObject.IsDestroyed)
			{
				return;
			}
			if (!inObject.IsDestroyPending)
			{
				inObject.IsDestroyPending = true;
				_pendingDestroy.Add(inObject);
			}
		}

		internal static void DestroyNow(Object inObject)
		{
			if ((object)inObject == null || inObject.IsDestroyed)
			{
				return;
			}
			GameObject gameObject = inObject as GameObject;
			Component component = inObject as Component;
			if ((object)gameObject != null)
			{
				DestroyGameObject(gameObject);
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				inObject.IsDestroyPending = false;
			}
			else if ((object)component != null)
			{
				DestroyBehaviourCallbacks(component as MonoBehaviour, true);
				DestroyBehaviourCallbacks(component as MonoBehaviour, false);
				if ((object)component.gameObject != null)
				{
					component.gameObject.RemoveComponent(component);
				}
				component.IsDestroyed = true;
			}
			else
			{
				inObject.IsDestroyed = true;
			}
		}

		private static void DestroyGameObject(GameObject inGameObject)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(inGameObject, tree);
			foreach (bool disabling in new bool[] { true, false })
			{
				foreach (GameObject member in tree)
				{
					foreach (Component component in member.ComponentList.ToArray())
					{
						DestroyBehaviourCallbacks(component as MonoBehaviour, disabling);
					}
				}
			}
			inGameObject.transform.DetachForDestroy();
			foreach (GameObject member in tree)
			{
				foreach (Component component in member.ComponentList)
				{
					component.IsDestroyed = true;
				}
				member.IsDestroyed = true;
			}
		}

		private static void CollectTree(GameObject inGameObject, List<GameObject> outTree)
		{
			outTree.Add(inGameObject);
			foreach (Transform child in inGameObject.transform.ChildList)
			{
				CollectTree(child.gameObject, outTree);
			}
		}

		/// <summary>First pass OnDisable (and the coroutines stop), second pass OnDestroy for a behaviour that woke.</summary>
		private static void DestroyBehaviourCallbacks(MonoBehaviour inBehaviour, bool inDisabling)
		{
			if ((object)inBehaviour == null || inBehaviour.IsDestroyed)
			{
				return;
			}
			if (inDisabling)
			{
				if (inBehaviour.OnEnableCalled)
				{
					inBehaviour.OnEnableCalled = false;
					Call(inBehaviour, Message.OnDisable);
				}
				Coroutines.StopAll(inBehaviour);
			}
			else if (inBehaviour.Awoken && !inBehaviour.OnDestroyCalled)
			{
				inBehaviour.OnDestroyCalled = true;
				Call(inBehaviour, Message.OnDestroy);
				Coroutines.StopAll(inBehaviour);
			}
		}

		/// <summary>Calls a message method the behaviour declares (any access, inherited too); exceptions are logged.</summary>
		private static object Call(MonoBehaviour inBehaviour, Message inMessage)
		{
			MethodInfo method = FindMessages(inBehaviour.GetType())[(int)inMessage];
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(inBehaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		private static MethodInfo[] FindMessages(Type inType)
		{
			MethodInfo[] methods;
			if (_messages.TryGetValue(inType, out methods))
			{
				return methods;
			}
			string[] names = Enum.GetNames(typeof(Message));
			methods = new MethodInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				for (Type type = inType; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					MethodInfo method = type.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null)
					{
						methods[i] = method;
						break;
					}
				}
			}
			_messages[inType] = methods;
			return methods;
		}
	}
}
