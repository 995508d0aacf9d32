using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Called when a local asset bundle has loaded: the bundle, or null and the error.
	/// </summary>
	public delegate void OnAssetBundleLoadedHandler(AssetBundle inAssetBundle, string inError);
}
