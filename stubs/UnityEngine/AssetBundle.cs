// Stands in for the Unity engine: asset bundles in the placeholder format (first line the bundle's name, each further line one
// asset: its name, then the type names of the components it carries, separated by spaces).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private static readonly List<AssetBundle> _loadedBundles = new List<AssetBundle>();

		private readonly List<string> _assetNames = new List<string>();
		private readonly Dictionary<string, string[]> _componentNames = new Dictionary<string, string[]>();
		private readonly Dictionary<string, Object> _loadedAssets = new Dictionary<string, Object>();

		private AssetBundle()
		{
		}

		/// <summary>Reads the placeholder format; null (with an error) for empty data or a bundle of that name already loaded.</summary>
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			string[] lines = binary == null ? new string[0] : Encoding.UTF8.GetString(binary).Split('\n');
			string bundleName = lines.Length > 0 ? lines[0].Trim() : "";
			if (bundleName.Length == 0 || bundleName.IndexOf('\0') >= 0)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			foreach (AssetBundle loaded in _loadedBundles)
			{
				if (loaded.name == bundleName)
				{
					Debug.LogError("The AssetBundle 'Memory' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = bundleName;
			for (int i = 1; i < lines.Length; i++)
			{
				string[] names = lines[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (names.Length > 0)
				{
					bundle._assetNames.Add(names[0]);
					bundle._componentNames[names[0]] = names[1..];
				}
			}
			_loadedBundles.Add(bundle);
			return bundle;
		}

		public bool Contains(string name)
		{
			return FindAssetName(name) != null;
		}

		/// <summary>A blank asset of T for a listed name (the same one each time), null for others.</summary>
		public T LoadAsset<T>(string name) where T : Object
		{
			string assetName = FindAssetName(name);
			return assetName == null ? null : (T)Load(assetName, typeof(T));
		}

		/// <summary>A placeholder sheet has no separate sub-assets: the array holds the asset itself.</summary>
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			T asset = LoadAsset<T>(name);
			return asset == null ? new T[0] : new T[] { asset };
		}

		/// <summary>Loads a blank asset of T for every listed name; the request is done on the next frame.</summary>
		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			List<Object> assets = new List<Object>();
			foreach (string assetName in _assetNames)
			{
				assets.Add(Load(assetName, typeof(T)));
			}
			AssetBundleRequest request = new AssetBundleRequest(assets.ToArray());
			EngineLoop.Post(request.SetDone);
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in _loadedAssets.Values)
				{
					EngineLoop.DestroyNow(asset);
				}
			}
			_loadedAssets.Clear();
			_loadedBundles.Remove(this);
			IsDestroyed = true;
		}

		/// <summary>A listed name matches in full or by its file name, with or without extension, in any case.</summary>
		private string FindAssetName(string inName)
		{
			if (IsDestroyed || string.IsNullOrEmpty(inName))
			{
				return null;
			}
			foreach (string assetName in _assetNames)
			{
				string fileName = Path.GetFileName(assetName);
				if (string.Equals(assetName, inName, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(fileName, inName, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(fileName), inName, StringComparison.OrdinalIgnoreCase))
				{
					return assetName;
				}
			}
			return null;
		}

		private Object Load(string inAssetName, Type inType)
		{
			string key = inType.FullName + ":" + inAssetName;
			Object asset;
			if (!_loadedAssets.TryGetValue(key, out asset) || asset == null)
			{
				asset = Placeholders.MakeAsset(inType, Path.GetFileNameWithoutExtension(inAssetName));
				_loadedAssets[key] = asset;
				GameObject prefab = asset is Component ? ((Component)asset).gameObject : asset as GameObject;
				foreach (string typeName in (object)prefab == null ? new string[0] : _componentNames[inAssetName])
				{
					AddNamedComponent(prefab, typeName);
				}
			}
			return asset;
		}

		/// <summary>A prefab in a bundle carries its components: the named type is found in any loaded assembly.</summary>
		private static void AddNamedComponent(GameObject inPrefab, string inTypeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(inTypeName);
				if (type != null)
				{
					if (inPrefab.GetComponent(type) == null)
					{
						inPrefab.AddComponentInternal(type, null, true);
					}
					return;
				}
			}
			Debug.LogError("The AssetBundle names a component of unknown type " + inTypeName + ".");
		}

		internal static void ResetStandIn()
		{
			_loadedBundles.Clear();
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		private readonly Object[] _assets;

		internal AssetBundleRequest(Object[] inAssets)
		{
			_assets = inAssets;
		}

		public Object[] allAssets
		{
			get { return isDone ? _assets : new Object[0]; }
		}
	}
}
