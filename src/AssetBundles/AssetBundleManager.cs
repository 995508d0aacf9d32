/*
 * Keeps a static registry of loaded AssetBundles keyed by name. Bundles load from the platform
 * folder under streaming assets, or, for server bundles, through WWWCacheLoader. Initialise stores
 * the error handler that the load, lookup and path methods call on failure, then loads the
 * manifest bundle named after the platform folder. Bundles enter the registry only through
 * AddLoadedAssetBundle, which refuses duplicate names, and leave it through UnloadAssetBundle. One
 * bundle's sprites can be preloaded by BuildSpriteDictionaryFromBundle into a name-keyed
 * dictionary, which LoadSpriteFromSpritesheet checks before loading from the bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        /// <summary>
        /// Maps sprite names to sprites for the bundle named in _bundleWithSprites, and is filled
        /// only at the end of BuildSpriteDictionaryFromBundle.
        /// </summary>
        private static Dictionary<string, Sprite> _spriteDictionary = null;
        private static bool _finishedBuildingSpriteDictionary = false;
        /// <summary>
        /// LoadSpriteFromSpritesheet consults the sprite dictionary only when asked for this exact
        /// bundle name.
        /// </summary>
        private static string _bundleWithSprites = null;
        /// <summary>
        /// Keys are the names given on load, not file names. For example, bundle "ui" with variant
        /// "hd" is read from file "ui.hd" but stored as "ui", and the manifest is stored under the
        /// platform folder name.
        /// </summary>
        private static Dictionary<string, AssetBundle> _loadedAssetBundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Holds server loads still in flight, keyed by bundle name. An entry carries the caller's
        /// callback and also causes later requests for that name to be ignored.
        /// </summary>
        private static Dictionary<string, OnServerAssetBundleLoadedHandler> _serverAssetBundleCallbacks = new Dictionary<string, OnServerAssetBundleLoadedHandler>();
        private static lib.utils.HandleErrorDelegate _handleErrorFunction;
        public delegate void OnServerAssetBundleLoadedHandler(string inName, AssetBundle inAssetBundle, WWWCacheLoader.FileLoadOutcome inOutcome, string inError);
        /// <summary>
        /// Receives progress from 0 up to 0.99 while the sprite bundle loads, then exactly 1 once
        /// loading is done.
        /// </summary>
        public static ABBuildSpriteDictionaryEventHandler BuildSpriteDictionaryEvent = null;
        public const string ASSET_BUNDLE_PATH = "AssetBundles";

        public static IEnumerator Initialise(lib.utils.HandleErrorDelegate inHandleError)
        {
            // The handler is stored before the manifest load, so path or platform errors during
            // that load can already be reported.
            _handleErrorFunction = inHandleError;
            yield return LoadManifest();
        }

        private static IEnumerator LoadManifest()
        {
            var platformName = GetPlatformFolderForAssetBundles();
            // For example, on Android this requests the file "Android" inside the
            // "AssetBundles/Android/" folder under streaming assets. On failure nothing is
            // registered.
            var manifestWWW = new WWW(GetAssetBundlePath(platformName));
            yield return manifestWWW;

            var loadedBundle = manifestWWW.assetBundle;
            if (loadedBundle != null && string.IsNullOrEmpty(manifestWWW.error))
            {
                AddLoadedAssetBundle(platformName, loadedBundle);
                loadedBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }
        }

        /// <summary>
        /// Creates every request before waiting on any, so the downloads run concurrently; the
        /// second loop then waits on each in turn.
        /// </summary>
        public static IEnumerator LoadMultipleAssetBundles(Dictionary<string, string> inAssetBundleNameAndVariantPairs)
        {
            Dictionary<string, WWW> assetBundleWWWs = new Dictionary<string, WWW>();
            foreach (var pair in inAssetBundleNameAndVariantPairs)
            {
                var assetBundleName = pair.Key;
                var variant = pair.Value;
                // The file name gets a "." plus the variant only when a variant is given, but the
                // registry key stays the plain bundle name.
                var www = new WWW(GetAssetBundlePath(string.IsNullOrEmpty(variant) ? assetBundleName : assetBundleName + "." + variant));
                assetBundleWWWs.Add(assetBundleName, www);
            }

            foreach (var pair in assetBundleWWWs)
            {
                var abName = pair.Key;
                var abWWW = pair.Value;
                yield return abWWW;
                var loadedBundle = abWWW.assetBundle;
                if (loadedBundle != null && string.IsNullOrEmpty(abWWW.error))
                {
                    AddLoadedAssetBundle(abName, loadedBundle);
                }
                else
                {
                    // A failed bundle is reported and the loop goes on, so the remaining bundles
                    // still get registered.
                    _handleErrorFunction("Loading of assetbundle " + abName + " failed.", true);
                }
            }
        }

        public static IEnumerator LoadAssetBundle(string inAssetBundleName, string inVariant = null, OnAssetBundleLoadedHandler OnComplete = null)
        {
            var assetBundleFullName = string.IsNullOrEmpty(inVariant) ? inAssetBundleName : inAssetBundleName + "." + inVariant;
            var abWWW = new WWW(GetAssetBundlePath(assetBundleFullName));

            yield return abWWW;
            var loadedBundle = abWWW.assetBundle;
            if (loadedBundle != null && string.IsNullOrEmpty(abWWW.error))
            {
                AddLoadedAssetBundle(inAssetBundleName, loadedBundle);
            }
            else
            {
                _handleErrorFunction("Loading of scene assetbundle " + assetBundleFullName + " failed. Error: " + abWWW.error, true);
            }

            // OnComplete also runs on failure, receiving a null bundle and the WWW error text, so
            // callers must check both.
            if (OnComplete != null)
                OnComplete(loadedBundle, abWWW.error);
        }

        public static void LoadServerAssetBundle(string inAssetBundleName, int inMaxAttempts, OnServerAssetBundleLoadedHandler inOnServerABLoaded)
        {
            // A second request for a name that is still pending is dropped along with its
            // callback; it is not queued.
            bool hasCallback = _serverAssetBundleCallbacks.ContainsKey(inAssetBundleName);
            if (!hasCallback)
            {
                _serverAssetBundleCallbacks.Add(inAssetBundleName, inOnServerABLoaded);
                WWWCacheLoader.LoadFromCacheOrDownload(inAssetBundleName, OnServerAssetBundleLoaded, inMaxAttempts);
            }
        }

        private static void OnServerAssetBundleLoaded(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
        {
            // Only SUCCESSFUL_DOWNLOAD counts as success. Any other outcome is reported together
            // with the loader's message.
            bool isOkay = inOutcome == WWWCacheLoader.FileLoadOutcome.SUCCESSFUL_DOWNLOAD;
            AssetBundle loadedBundle = null;
            if (isOkay)
            {
                if (inBytes != null)
                {
                    loadedBundle = AssetBundle.LoadFromMemory(inBytes);
                }
                // Bytes that are no bundle, or a bundle already loaded, load as null.
                if (loadedBundle != null)
                {
                    // The registry key is the bundle's own name cut at its first dot, so
                    // "icons.unity3d" becomes "icons". A name starting with a dot has index 0 and
                    // is kept whole.
                    var objectName = loadedBundle.name;
                    string filenameWithoutExt;
                    var indexOfExtSep = objectName.IndexOf('.');
                    if (indexOfExtSep > 0)
                    {
                        filenameWithoutExt = lib.utils.Common.SafeSubstring(objectName, 0, indexOfExtSep);
                    }
                    else
                    {
                        filenameWithoutExt = objectName;
                    }
                    AddLoadedAssetBundle(filenameWithoutExt, loadedBundle);
                }
                else
                {
                    _handleErrorFunction("Loaded assetBundle " + inFilename + " was null without errors. Outcome:" + inOutcome + ", msg:" + inMsg, true);
                }
            }
            else
            {
                _handleErrorFunction("Error encountered while downloading assetbundle " + inFilename + ": " + inOutcome + ", msg:" + inMsg, true);
            }

            // The caller's callback runs on success and on failure, with a null bundle on failure.
            // Removing the entry afterwards lets the same name be requested again.
            OnServerAssetBundleLoadedHandler callback;
            bool callbackFound = _serverAssetBundleCallbacks.TryGetValue(inFilename, out callback);
            if (callback != null)
            {
                callback(inFilename, loadedBundle, inOutcome, inMsg);
                _serverAssetBundleCallbacks.Remove(inFilename);
            }
        }

        private static void AddLoadedAssetBundle(string inAssetBundleName, AssetBundle inAssetBundle)
        {
            // On a duplicate name the error is reported and the first bundle stays registered. The
            // new one is not stored.
            if (_loadedAssetBundles.ContainsKey(inAssetBundleName))
            {
                _handleErrorFunction("Adding more than one assetbundle with the name " + inAssetBundleName, true);
            }
            else
            {
                _loadedAssetBundles.Add(inAssetBundleName, inAssetBundle);
            }
        }

        public static void UnloadAssetBundle(string inAssetBundleName, bool inUnloadAllLoadedObjects = false)
        {
            AssetBundle loadedBundle;
            bool bundleWasFound = _loadedAssetBundles.TryGetValue(inAssetBundleName, out loadedBundle);
            if (bundleWasFound)
            {
                // With false, objects already loaded from the bundle stay alive; with true they
                // are destroyed too. Either way the entry is removed, so the name can be loaded
                // again.
                loadedBundle.Unload(inUnloadAllLoadedObjects);
                _loadedAssetBundles.Remove(inAssetBundleName);
            }
            else
            {
                _handleErrorFunction("Could not find assetbundle with name " + inAssetBundleName + " when trying to unload it.", true);
            }
        }

        /// <summary>
        /// Returns null for an unknown name after reporting an error. IsAssetBundleLoaded tests
        /// presence without reporting anything.
        /// </summary>
        public static AssetBundle GetLoadedAssetBundle(string name)
        {
            AssetBundle result = null;
            var found = _loadedAssetBundles.TryGetValue(name, out result);
            if (!found)
            {
                _handleErrorFunction("Could not find asset bundle " + name, true);
            }
            return result;
        }

        public static string GetAssetBundlePath(string bundle)
        {
            string abRootPath = GetRuntimeStreamingAssetsPath();
            if (!abRootPath.EndsWith("/"))
                abRootPath += "/";
            return abRootPath + GetPlatformFolderForAssetBundles() + "/" + bundle;
        }

        /// <summary>
        /// The result always ends with "AssetBundles/", because a slash is forced before the folder
        /// name and appended after it.
        /// </summary>
        private static string GetRuntimeStreamingAssetsPath()
        {
            var path = string.Empty;
            if (Application.isWebPlayer)
            {
                // The web player reads from the folder of the page URL, with backslashes turned
                // into forward slashes.
                path = Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets";
            }
            else if (Application.isMobilePlatform || Application.isConsolePlatform)
            {
                path = Application.streamingAssetsPath;
                if (!path.EndsWith("/"))
                    path += "/";
            }
            else // we use a WWW call to load the asset file from the local storage
            {
                path = "file://" + Application.streamingAssetsPath;
            }

            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            path += AssetBundleManager.ASSET_BUNDLE_PATH + "/";
            return path;
        }

        /// <summary>
        /// Only Android and iPhone players map to a folder. Any other platform, the editor
        /// included, is reported as an error and yields null.
        /// </summary>
        public static string GetPlatformFolderForAssetBundles()
        {
            string platform = null;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    platform = "Android";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    platform = "iOS";
                    break;
                default:
                    _handleErrorFunction("Unknown build target " + Application.platform + ".", true);
                    break;
            }
            return platform;
        }

        public static bool IsAssetBundleLoaded(string inAssetBundleName)
        {
            return _loadedAssetBundles.ContainsKey(inAssetBundleName);
        }

        /// <summary>
        /// Variants are stored under the plain bundle name, so this is the same check as
        /// DoesAssetBundleContainAsset.
        /// </summary>
        public static bool DoesAssetBundleVariantContainAsset(string inAssetBundleName, string inAssetName)
        {
            return DoesAssetBundleContainAsset(inAssetBundleName, inAssetName);
        }

        public static bool DoesAssetBundleContainAsset(string inAssetBundleName, string inAssetName)
        {
            bool contains = false;
            // Testing presence first lets an unloaded bundle return false without the error report
            // that GetLoadedAssetBundle would make.
            if (IsAssetBundleLoaded(inAssetBundleName))
            {
                AssetBundle loadedAssetBundle = GetLoadedAssetBundle(inAssetBundleName);
                if (loadedAssetBundle != null)
                {
                    contains = loadedAssetBundle.Contains(inAssetName);
                }
            }
            return contains;
        }

        /// <summary>
        /// For the preloaded sprite bundle, a dictionary hit is returned directly, and a miss
        /// returns null when inAllowNull is set. Otherwise the lookup falls through to loading the
        /// whole sheet. For other bundles inAllowNull has no effect, and a sprite missing from the
        /// sheet is reported before null is returned.
        /// </summary>
        public static Sprite LoadSpriteFromSpritesheet(string inAssetBundleName, string inSpriteSheetName, string inAssetName, bool inAllowNull = false)
        {
            if (inAssetBundleName == _bundleWithSprites)
            {
                Sprite foundSprite = null;
                bool isFound = _spriteDictionary.TryGetValue(inAssetName, out foundSprite);

                if (isFound)
                {
                    return foundSprite;
                }

                if (inAllowNull == true)
                {
                    return null;
                }
            }

            AssetBundle loadedAssetBundle = GetLoadedAssetBundle(inAssetBundleName);
            if (loadedAssetBundle != null)
            {
                // Loads every Sprite sub-asset of the sheet. Because the scan runs from the end,
                // the last sprite with a matching name wins.
                Sprite[] sprites = loadedAssetBundle.LoadAssetWithSubAssets<Sprite>(inSpriteSheetName);
                for (int i = sprites.Length - 1; i >= 0; i--)
                {
                    Sprite s = sprites[i];
                    if (s.name == inAssetName)
                        return s;
                }
                _handleErrorFunction("Cannot find sprite " + inAssetName + " from spritesheet " + inSpriteSheetName, true);
            }

            return null;
        }

        public static Sprite LoadSprite(string inAssetBundleName, string inAssetName, bool inAllowNull = false)
        {
            return LoadAsset<Sprite>(inAssetBundleName, inAssetName, inAllowNull);
        }

        public static Sprite LoadSprite(AssetBundle inLoadedAssetBundle, string inAssetName)
        {
            return inLoadedAssetBundle.LoadAsset<Sprite>(inAssetName);
        }

        public static void LoadSpriteVariantIntoImage(string inAssetBundleName, string inAssetName, UnityEngine.UI.Image inImage)
        {
            AssetBundle loadedAssetBundle;
            // Uses the registry directly, so a missing bundle leaves the image unchanged and
            // reports nothing.
            bool loaded = _loadedAssetBundles.TryGetValue(inAssetBundleName, out loadedAssetBundle);
            if (loaded)
            {
                LoadSpriteIntoImage(loadedAssetBundle, inAssetName, inImage);
            }
        }

        public static void LoadSpriteIntoImage(AssetBundle inLoadedAssetBundle, string inAssetName, UnityEngine.UI.Image inImage)
        {
            var sprite = LoadSprite(inLoadedAssetBundle, inAssetName);
            // A missing sprite leaves the current sprite in place instead of clearing it.
            if (sprite != null)
            {
                inImage.sprite = sprite;
            }
        }

        public static void LoadSpriteIntoSpriteRenderer(AssetBundle inLoadedAssetBundle, string inAssetName, SpriteRenderer inSpriteRenderer)
        {
            var sprite = LoadSprite(inLoadedAssetBundle, inAssetName);
            if (sprite != null)
            {
                inSpriteRenderer.sprite = sprite;
            }
        }
        
        /// <summary>
        /// Returns null when the bundle or asset is missing, but only a missing bundle is reported.
        /// </summary>
        public static T LoadAsset<T>(string inAssetBundleName, string inAssetName, bool inAllowNull = false) where T : UnityEngine.Object
        {
            T asset = default(T);
            AssetBundle loadedAssetBundle = GetLoadedAssetBundle(inAssetBundleName);
            if (loadedAssetBundle != null)
            {
                asset = loadedAssetBundle.LoadAsset<T>(inAssetName);
            }
            return asset;
        }

        /// <summary>
        /// Set to true only at the very end of BuildSpriteDictionaryFromBundle, and never set back
        /// to false.
        /// </summary>
        public static bool FinishedBuildingSpriteDictionary
        {
            get { return _finishedBuildingSpriteDictionary; }
        }

        public static IEnumerator BuildSpriteDictionaryFromBundle(string inBundleWithSprites = null)
        {
            // The bundle name is stored before loading starts, while the dictionary is only
            // assigned once all sprites have loaded.
            _bundleWithSprites = inBundleWithSprites;
            var bundle = AssetBundleManager.GetLoadedAssetBundle(inBundleWithSprites);
            var loadSpritesRequest = bundle.LoadAllAssetsAsync<Sprite>();
            while (!loadSpritesRequest.isDone)
            {
                if (BuildSpriteDictionaryEvent != null)
                {
                    // Progress is scaled by 0.99 so that a full 1 is sent only after the request
                    // has finished.
                    BuildSpriteDictionaryEvent(loadSpritesRequest.progress * 0.99f);
                }
                yield return loadSpritesRequest;
            }
            if (BuildSpriteDictionaryEvent != null)
                BuildSpriteDictionaryEvent(1);

            // Build a sprite dictionary to speed up lookups
            var sprites = loadSpritesRequest.allAssets;
            _spriteDictionary = new Dictionary<string, Sprite>();
            // Sprite names in this bundle must be unique, because Dictionary.Add throws on a
            // repeated name. That ends the coroutine before the finished flag is set.
            for (int i = sprites.Length - 1; i >= 0; i--)
            {
                var sprite = sprites[i] as Sprite;
                _spriteDictionary.Add(sprite.name, sprite);
            }

            loadSpritesRequest = null;
            _finishedBuildingSpriteDictionary = true;
        }
    }
}
