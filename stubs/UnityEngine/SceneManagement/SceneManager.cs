// Stands in for the Unity engine: named scenes whose content is whatever the code creates in them.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Additive = 1
	}

	public struct Scene
	{
		private readonly SceneManager.SceneData _data;

		internal Scene(SceneManager.SceneData inData)
		{
			_data = inData;
		}

		internal SceneManager.SceneData Data
		{
			get { return _data; }
		}

		public string name
		{
			get { return _data == null ? null : _data.Name; }
		}

		public bool IsValid()
		{
			return _data != null && !_data.IsUnloaded;
		}
	}

	/// <summary>
	/// A scene here has nothing to load: LoadScene loads it at once, LoadSceneAsync on the next frame;
	/// the game loads every scene additively.
	/// A new root object goes to the active scene; unloading a scene destroys its root objects, but
	/// not those kept by DontDestroyOnLoad, which sit in a scene of their own.
	/// </summary>
	public class SceneManager
	{
		internal sealed class SceneData
		{
			internal readonly string Name;
			internal readonly List<Transform> RootTransforms = new List<Transform>();
			internal bool IsLoaded;
			internal bool IsUnloaded;

			internal SceneData(string inName)
			{
				Name = inName;
			}
		}

		private sealed class PendingLoad
		{
			internal SceneData Scene;
			internal AsyncOperation Operation;
		}

		private const string FirstSceneName = "Untitled";

		private static readonly List<SceneData> _scenes = new List<SceneData>();
		private static readonly List<PendingLoad> _pendingLoads = new List<PendingLoad>();
		private static SceneData _activeScene;
		private static SceneData _dontDestroyOnLoadScene;

		static SceneManager()
		{
			ResetStandIn();
		}

		/// <summary>
		/// Any scene name is accepted and a scene made for it, unlike Unity, which logs an error
		/// and loads nothing for a scene not in the build settings.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			SceneData scene = new SceneData(sceneName);
			_scenes.Add(scene);
			scene.IsLoaded = true;
		}

		/// <summary>
		/// As in LoadScene, any name is accepted, whereas Unity refuses a scene missing from the
		/// build settings.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			PendingLoad load = new PendingLoad();
			load.Scene = new SceneData(sceneName);
			load.Operation = new AsyncOperation();
			_scenes.Add(load.Scene);
			_pendingLoads.Add(load);
			return load.Operation;
		}

		[Obsolete("Use SceneManager.UnloadSceneAsync. This function is not safe to use during triggers and under other circumstances. See Scripting reference for more details.")]
		public static bool UnloadScene(string sceneName)
		{
			SceneData scene = Find(sceneName);
			if (scene == null || !scene.IsLoaded)
			{
				return false;
			}
			return Unload(scene);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(Find(name));
		}

		public static Scene GetActiveScene()
		{
			return new Scene(_activeScene);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || !scene.Data.IsLoaded || ReferenceEquals(scene.Data, _dontDestroyOnLoadScene))
			{
				throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
			}
			_activeScene = scene.Data;
			return true;
		}

		private static SceneData Find(string inName)
		{
			foreach (SceneData scene in _scenes)
			{
				if (scene.Name == inName)
				{
					return scene;
				}
			}
			return null;
		}

		private static bool Unload(SceneData inScene)
		{
			int loaded = 0;
			foreach (SceneData scene in _scenes)
			{
				if (scene.IsLoaded)
				{
					loaded++;
				}
			}
			if (loaded <= 1)
			{
				Debug.LogError("Unloading the last loaded scene " + inScene.Name + " is not supported.");
				return false;
			}
			foreach (Transform root in inScene.RootTransforms.ToArray())
			{
				EngineLoop.DestroyNow(root.gameObject);
			}
			inScene.IsUnloaded = true;
			_scenes.Remove(inScene);
			if (ReferenceEquals(_activeScene, inScene))
			{
				_activeScene = _scenes.Find(inOtherScene => inOtherScene.IsLoaded);
			}
			return true;
		}

		/// <summary>The scene loads that LoadSceneAsync asked for finish at the start of the next frame.</summary>
		internal static void FinishPendingLoads()
		{
			PendingLoad[] loads = _pendingLoads.ToArray();
			_pendingLoads.Clear();
			foreach (PendingLoad load in loads)
			{
				load.Scene.IsLoaded = true;
				load.Operation.SetDone();
			}
		}

		internal static void AddRoot(GameObject inGameObject, SceneData inScene)
		{
			SceneData scene = inScene ?? _activeScene;
			inGameObject.RootScene = scene;
			scene.RootTransforms.Add(inGameObject.transform);
		}

		internal static void RemoveRoot(GameObject inGameObject)
		{
			if (inGameObject.RootScene != null)
			{
				inGameObject.RootScene.RootTransforms.Remove(inGameObject.transform);
				inGameObject.RootScene = null;
			}
		}

		internal static void MoveToDontDestroyOnLoad(GameObject inGameObject)
		{
			RemoveRoot(inGameObject);
			AddRoot(inGameObject, _dontDestroyOnLoadScene);
		}

		internal static void ResetStandIn()
		{
			_scenes.Clear();
			_pendingLoads.Clear();
			_activeScene = new SceneData(FirstSceneName);
			_activeScene.IsLoaded = true;
			_scenes.Add(_activeScene);
			_dontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");
			_dontDestroyOnLoadScene.IsLoaded = true;
		}
	}
}
