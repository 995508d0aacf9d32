// Stands in for the Unity engine: Resources, answering a blank asset for every path asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		/// <summary>A blank asset of the type named after the last part of the path; the same path and type give the same asset.</summary>
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (!_loaded.TryGetValue(key, out asset) || asset == null)
			{
				asset = Placeholders.MakeAsset(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
				_loaded[key] = asset;
			}
			return asset;
		}

		/// <summary>Nothing here is kept that is not referenced; the operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.SetDone();
			return operation;
		}

		internal static void ResetStandIn()
		{
			_loaded.Clear();
		}
	}
}
