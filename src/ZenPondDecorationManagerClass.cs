/*
 * Spawns, pools, stacks and prices pond decorations described by JSON entries keyed by tid.
 * MakeDecoration looks up the entry and takes an object from the pool for its prefab: a shared
 * pool for the default prefab, or one pool per index for prefabs found in the prefab bundle. It
 * then parents the object under the layer named in the JSON and appends it to a static placed
 * list. A decoration's position in that list is its z order, and removing or moving decorations
 * rewrites list slots and calls SetZByIndex so the two stay equal. The price helpers read the same
 * JSON to tell IAP, essence and non-purchasable decorations apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lib.utils;
using lib;
using lib.inGameStore;
using System.Linq.Expressions;

using UnityEngine;
using SimpleJSON;
using AssetBundles;



public class ZenPondDecorationManagerClass : MonoBehaviour {

	/// <summary>
	/// Pools for prefabs found in the prefab bundle, keyed by the JSON index field.
	/// </summary>
	private static readonly Dictionary<int, Pool<ZenPondDecorationClass>> _specialPrefabPools = new Dictionary<int, Pool<ZenPondDecorationClass>>();
	private static readonly Pool<ZenPondDecorationClass> _normalDecoPools = new Pool<ZenPondDecorationClass>();

	/// <summary>
	/// Static and ordered bottom to top; each decoration's list index is its z value.
	/// </summary>
	private static readonly List<ZenPondDecorationClass> _placedDecorationList = new List<ZenPondDecorationClass>();
	[SerializeField] private ZenPondDecorationClass _decorationPrefab;
	[Header("Note: The order must be lowest layer to highest.")]
	[SerializeField] private List<Transform> _layerList;

	/// <summary>
	/// Indices into _layerList; an unrecognised layer string falls back to FLOOR_LAYER.
	/// </summary>
	public const int FLOOR_LAYER = 2;
	private const int PATTERN_LAYER = 0;
	private const int ROCK_LAYER = 1;
	private const int MIDDLE_LAYER = 3;
	private const int TOP_LAYER = 4;
	private const int SURFACE_LAYER = 5;
	private const int ABOVE_SURFACE_LAYER = 6;
	private const int AIR_LAYER = 7;

	/// <summary>
	/// The name of the asset bundle that hold the prefabs for special decorations
	/// </summary>
	public const string PREFAB_ASSETBUNDLE_NAME = "zk2_server_decoration_prefabs";
	/// <summary>
	/// The name of the asset bundle that hold the sprites for all decorations
	/// </summary>
	public const string SPRITE_ASSETBUNDLE_NAME = "zk2_server_decorations";

	public ZenPondDecorationClass MakeDecoration(ZenPondDecorationDataClass inDecoData, bool isNewDecoration) {

		var decoTidToJson = GameClass.Obj.ZenPondDecorationData;

		ZenPondDecorationClass spawned = null;
		// An unknown tid returns null without spawning anything.
		if(decoTidToJson.ContainsKey(inDecoData.tid)) {
			var decoJson = decoTidToJson[inDecoData.tid];
			decoJson = CheckForAdditionalArray(decoJson);
			if(decoJson == null) {
				return null;
			}

			var prefabName = decoJson["prefab"].Value;
			var decorationPool = GetDecorationPool(decoJson);
			var prefabToLoad = _decorationPrefab;
			// Special decorations use their own prefab from the bundle; all others use the
			// serialized _decorationPrefab.
			var hasCustomPrefab = HasSpecialPrefab(decoJson);
			if(hasCustomPrefab) {
				var customPrefab = AssetBundleManager.LoadAsset<GameObject>(PREFAB_ASSETBUNDLE_NAME, prefabName);
				prefabToLoad = customPrefab.GetComponent<ZenPondDecorationClass>();
			}

			// Newly instantiated objects are registered with the pool; reused ones were
			// deactivated on removal and are switched on again.
			spawned = decorationPool.Get();
			if(spawned == null) {
				spawned = Instantiate(prefabToLoad);
				decorationPool.Add(spawned);
			} else {
				spawned.gameObject.SetActive(true);
			}
			spawned.name = decoJson["name"].Value;

			var layerStr = decoJson["layer"].Value;
			int layerIndex = FLOOR_LAYER;
			switch(layerStr) {
				case "pattern": layerIndex = PATTERN_LAYER; break;
				case "rock": layerIndex = ROCK_LAYER; break;
				case "floor": layerIndex = FLOOR_LAYER; break;
				case "middle": layerIndex = MIDDLE_LAYER; break;
				case "top": layerIndex = TOP_LAYER; break;
				case "surface": layerIndex = SURFACE_LAYER; break;
				case "aboveSurface": layerIndex = ABOVE_SURFACE_LAYER; break;
				case "air": layerIndex = AIR_LAYER; break;
			}
			var sprites = GetSprites(prefabName);

			spawned.transform.SetParent(_layerList[layerIndex]);
			// The second and third sprites go on the layers one and two above the base layer, when
			// those layers exist; for example, a floor decoration (2) with three sprites uses
			// layers 3 and 4.
			var midLayerTransform = (sprites[1] != null && layerIndex + 1 < _layerList.Count) ? _layerList[layerIndex + 1] : null;
			var topLayerTransform = (sprites[2] != null && layerIndex + 2 < _layerList.Count) ? _layerList[layerIndex + 2] : null;

			// A new decoration takes z equal to the current count, so it lands on top; loaded ones
			// keep their saved z.
			if(isNewDecoration) {
				inDecoData.z = _placedDecorationList.Count;
			}
			spawned.Initialise(inDecoData, layerIndex, sprites, midLayerTransform, topLayerTransform);
			_placedDecorationList.Add(spawned);
		}
		return spawned;
	}

	/// <summary>
	/// True when the prefab bundle holds an asset named by the entry's prefab field.
	/// </summary>
	private static bool HasSpecialPrefab(JSONNode inDecorNode) {
		var prefabName = inDecorNode["prefab"].Value;
		var exists = AssetBundleManager.DoesAssetBundleContainAsset(PREFAB_ASSETBUNDLE_NAME, prefabName);
		return exists;
	}

	/// <summary>
	/// Resolves the pool for a tid through the same JSON lookup MakeDecoration uses, so a
	/// decoration is released to the pool it came from.
	/// </summary>
	private static Pool<ZenPondDecorationClass> GetDecorationPool(int inTid)  {
		var decoTidToJson = GameClass.Obj.ZenPondDecorationData;
		var decoJson = decoTidToJson[inTid];
		decoJson = CheckForAdditionalArray(decoJson);
		return GetDecorationPool(decoJson);
	}

	private static Pool<ZenPondDecorationClass> GetDecorationPool(JSONNode inDecorNode) {
		Pool<ZenPondDecorationClass> pool = _normalDecoPools;
		var prefabName = inDecorNode["prefab"].Value;
		var hasCustomPrefab = HasSpecialPrefab(inDecorNode);
		if(hasCustomPrefab) {
			var index = inDecorNode["index"].AsInt;
			// Creates the pool for an index on first use.
			if(!_specialPrefabPools.TryGetValue(index, out pool)) {
				pool = new Pool<ZenPondDecorationClass>();
				_specialPrefabPools.Add(index, pool);
			}
		}
		return pool;
	}

	/// <summary>
	/// Adds the placement to game data only if an equal entry is not already there, so saving twice
	/// does not duplicate it.
	/// </summary>
	public static void SavePlacedDecorationToGameData(ZenPondDecorationDataClass inData) {
		if(!GameClass.Obj.GameData.ZenPondDecorationPlacements.Contains(inData)) {
			GameClass.Obj.GameData.PlaceDecoration(inData);
		}
	}
	/// <summary>
	/// Returns the entry's prefab field, or null when CheckForAdditionalArray yields null.
	/// </summary>
	private static string GetPrefabName(int inTid) {
		string prefabName = null;

		var decoTidToJson = GameClass.Obj.ZenPondDecorationData;
		var decoJson = decoTidToJson[inTid];
		// Most decos have an object with the template values while others have an array of objects with deco values.
		decoJson = CheckForAdditionalArray(decoJson);
		if(decoJson == null) {
			return null;
		}

		prefabName = decoJson["prefab"].Value;
		return prefabName;
	}


	public static Sprite[] GetSprites(int inTid) {
		Sprite[] sprites = null;
		var prefabName = GetPrefabName(inTid);
		if(!String.IsNullOrEmpty(prefabName)) {
			sprites = GetSprites(prefabName);
		}
		return sprites;
	}

	/// <summary>
	/// A name with an underscore carries an image count after it: for rock_2 this loads rock_1 and
	/// rock_2 and leaves slot 2 null. A name without one loads a single sprite under its own name
	/// into slot 0.
	/// </summary>
	public static Sprite[] GetSprites(string inPrefabName) {
		var sprites = new Sprite[3];
		var startIndex = inPrefabName.IndexOf("_");
		if(startIndex != -1) {
			var numberOfImages = int.Parse(inPrefabName.Substring(startIndex + 1));
			inPrefabName = inPrefabName.Substring(0, startIndex);
			for(int i = 0; i < numberOfImages; i++) {
				sprites[i] = AssetBundleManager.LoadSprite(SPRITE_ASSETBUNDLE_NAME, inPrefabName + "_" + (i + 1));
			}
		} else {
			sprites[0] = AssetBundleManager.LoadSprite(SPRITE_ASSETBUNDLE_NAME, inPrefabName);
		}

		return sprites;
	}

	/// <summary>Returns the LocalisedPrice of the Decoration or returns null is it isn't buyable</summary>
	public static string GetIapLocalisedPrice(int inTid) {
		string price = null;

		var deco = GameClass.Obj.ZenPondDecorationData[inTid];
		deco = CheckForAdditionalArray(deco);
		// Only IAP decorations get a price, taken from the store product named by the entry's id
		// field; a missing product is reported silently and null is returned.
		var isIap = GetDecoType(deco) == ZPDecoType.IAP;
		if(isIap) {
			var prodId = (string)deco["id"];
			var product = InAppPurchaseStore.GetProductByIdentifier(prodId);
			if(product != null) {
				price = product.LocalizedPrice;
			} else {
				GameClass.HandleError("Couldn't find decoration cash product " + prodId, inSilent: true);
			}
		}
		return price;
	}

	/// <summary>
	/// Doubles the base essence price once per copy already owned, then caps it at
	/// MaxDecoEssencePrice; for example, base 100 with 2 owned gives 400, cut to 300 if the cap is
	/// 300. Returns null for decorations with no essence price.
	/// </summary>
	public static int? GetEssencePriceAsInt(int inTid) {
		int? price = null;

		var deco = GameClass.Obj.ZenPondDecorationData[inTid];
		deco = CheckForAdditionalArray(deco);
		if(deco.ContainsKey("essencePrice")) {
			int alreadyOwnedCount;
			// A tid that is not in the owned map counts as zero owned, which leaves the base
			// price.
			if(GameClass.Obj.GameData.DecorationsOwned.TryGetValue(inTid, out alreadyOwnedCount)) {} else {
				alreadyOwnedCount = 0;
			}
			price = deco["essencePrice"].AsInt;
			for (int i = 0; i < alreadyOwnedCount; i++) {
				price *= 2;
			}
			var maxPrice = GameClass.Obj.ItemData["MaxDecoEssencePrice"].AsInt;
			if(price > maxPrice) {
				price = maxPrice;
			}
		}
		return price;
	}
	/// <summary>
	/// String form of GetEssencePriceAsInt; null when that is null.
	/// </summary>
	public static string GetEssencePrice(int inTid) {
		string price = null;
		var intPrice = GetEssencePriceAsInt(inTid);
		if(intPrice != null) {
			price = intPrice.Value.ToString();
		}
		return price;
	}

	/// <summary>
	/// Walks backwards while removing so each entry is visited once, then hands pooled objects back
	/// through ReleaseAll on every pool.
	/// </summary>
	public void ClearAllDecorations() {
		for(int i = _placedDecorationList.Count - 1; i >= 0; i--) {
			var deco = _placedDecorationList[i];
			_placedDecorationList.Remove(deco);
			deco.gameObject.SetActive(false);
		}
		_normalDecoPools.ReleaseAll();
		foreach(var pool in _specialPrefabPools.Values) {
			pool.ReleaseAll();
		}
	}

	public void RemoveDecoration(ZenPondDecorationClass inDecoration) {
		if(_placedDecorationList != null && _placedDecorationList.Contains(inDecoration)) {
			int removedIndex = _placedDecorationList.IndexOf(inDecoration);
			_placedDecorationList.Remove(inDecoration);
			inDecoration.gameObject.SetActive(false);
			GetDecorationPool(inDecoration.Data.tid).Release(inDecoration);
			// Entries after the removed one have shifted down one slot, so each gets its z
			// rewritten to its new index; for example, removing index 1 of 4 sets the old 2 and 3
			// to 1 and 2.
			for(int i = _placedDecorationList.Count - 1; i >= removedIndex; i--) {
				_placedDecorationList[i].SetZByIndex = i;
			}
		}
	}

	/// <summary>
	/// Among decorations whose centre lies within their own Radius of the point, returns the one
	/// with the smallest HighestZ; null when none is in range.
	/// </summary>
	public static Transform GetNearestDecorationFromPosition(Vector2 inPosition) {
		Transform highestNearestDeco = null;
		float highestZ = 0;
		for(int i = _placedDecorationList.Count - 1; i >= 0; i--) {
			if(_placedDecorationList[i] != null) {
				var deco = _placedDecorationList[i];

				var distance = Vector2.Distance(deco.transform.position, inPosition);
				var decoHighestZ = deco.HighestZ;
				if(distance < deco.Radius) {
					if(highestNearestDeco == null || decoHighestZ < highestZ) {
						highestZ = decoHighestZ;
						highestNearestDeco = deco.transform;
					}
				}
			}
		}
		return highestNearestDeco;
	}

	/// <summary>
	/// Scans upward from the slot after the selected one for the first decoration that overlaps it
	/// both in space and in layers; null when none does.
	/// </summary>
	public static int? IndexOfNextDecorationAbove(ZenPondDecorationClass inSelectedDeco) {
		int? indexOfNextDecorationAbove = null;
		var selectedDecoIndex = _placedDecorationList.IndexOf(inSelectedDeco);
		// Start form only the next deco and search up the layers until one aboves the inSelectedDeco or the one at the end (as the index is higher the more above it is because the index is the Z axis)
		for(int i = selectedDecoIndex + 1; i < _placedDecorationList.Count; i++) {
			if(CheckDecorationsProximityAndLayerGroup(inSelectedDeco, _placedDecorationList[i])) {
				indexOfNextDecorationAbove = i;
				break;
			}
		}
		return indexOfNextDecorationAbove;
	}

	/// <summary>
	/// Same scan as IndexOfNextDecorationAbove, but downward from the slot before the selected one.
	/// </summary>
	public static int? IndexOfNextDecorationBelow(ZenPondDecorationClass inSelectedDeco) {
		int? indexOfNextDecorationBelow = null;
		var selectedDecoIndex = _placedDecorationList.IndexOf(inSelectedDeco);
		// Start form only the previous deco and search down the layers until one aboves the inSelectedDeco or the one at the end (as the index is higher the more above it is because the index is the Z axis)
		for(int i = selectedDecoIndex - 1; i >= 0; i--) {
			if(CheckDecorationsProximityAndLayerGroup(inSelectedDeco, _placedDecorationList[i])) {
				indexOfNextDecorationBelow = i;
				break;
			}
		}
		return indexOfNextDecorationBelow;
	}

	/// <summary>
	/// Moves each decoration between the selected slot and the target down one slot, then puts the
	/// selected one in the target; for example, selected at 1 with target 3 moves 2 to 1, 3 to 2
	/// and the selected one to 3. With no overlapping decoration above, nothing moves.
	/// </summary>
	public static void MoveDecorationUp(ZenPondDecorationClass inSelectedDeco) {
		var indexOfNextDecorationAbove = IndexOfNextDecorationAbove(inSelectedDeco);
		if(indexOfNextDecorationAbove != null) {
			var oldSelectedDecoIndex = _placedDecorationList.IndexOf(inSelectedDeco);
			var index = oldSelectedDecoIndex;

			while(indexOfNextDecorationAbove != null && index < indexOfNextDecorationAbove) {
				ShiftDecorationZ(_placedDecorationList[index + 1], index);
				index++;
			}
			ShiftDecorationZ(inSelectedDeco, indexOfNextDecorationAbove.Value);
		}
	}

	/// <summary>
	/// Mirror of MoveDecorationUp: entries from the target up to just below the selected slot each
	/// move up one, and the selected one takes the target slot.
	/// </summary>
	public static void MoveDecorationDown(ZenPondDecorationClass inSelectedDeco) {
		var indexOfNextDecorationBelow = IndexOfNextDecorationBelow(inSelectedDeco);
		if(indexOfNextDecorationBelow != null) {
			var oldSelectedDecoIndex = _placedDecorationList.IndexOf(inSelectedDeco);
			var index = oldSelectedDecoIndex;

			while(indexOfNextDecorationBelow != null && index > indexOfNextDecorationBelow) {
				ShiftDecorationZ(_placedDecorationList[index - 1], index);
				index--;
			}
			ShiftDecorationZ(inSelectedDeco, indexOfNextDecorationBelow.Value);
		}
	}

	/// <summary>
	/// Writes the list slot and the decoration's z together so they stay equal.
	/// </summary>
	private static void ShiftDecorationZ(ZenPondDecorationClass inDeco, int inNewZIndex) {
		_placedDecorationList[inNewZIndex] = inDeco;
		inDeco.SetZByIndex = inNewZIndex;
	}

	/// <summary>
	/// Overlap needs the two circles to be closer than the sum of their radii, compared squared to
	/// avoid a square root, and at least one shared layer in the span from LayerIndex to LayerIndex
	/// plus NumberOfLayers minus one; for example, a layer-2 decoration with 2 layers meets a
	/// layer-3 one.
	/// </summary>
	private static bool CheckDecorationsProximityAndLayerGroup(ZenPondDecorationClass inSelectedDeco, ZenPondDecorationClass inDecoToCheck) {
		bool decosAreOverlapping = false;
		var combinedRadiusSquared = Mathf.Pow(inDecoToCheck.Radius + inSelectedDeco.Radius, 2);
		var distSqrd = Mathf.Pow(inDecoToCheck.x - inSelectedDeco.x, 2) + Mathf.Pow(inDecoToCheck.y - inSelectedDeco.y, 2);
		if(distSqrd < combinedRadiusSquared) {
			var numberOfLayers = inSelectedDeco.NumberOfLayers;
			var decoNumberOfLayers = inDecoToCheck.NumberOfLayers;
			for(int i = 0; i < numberOfLayers; i++) {
				for(int j = 0; j < decoNumberOfLayers; j++) {
					if(inSelectedDeco.LayerIndex + i == inDecoToCheck.LayerIndex + j) {
						decosAreOverlapping = true;
						break;
					}
				}
			}
		}
		return decosAreOverlapping;
	}

	/// <summary>
	/// A few specific decorations are arrays that have a second object that holds more data.
	/// This check for an addition objectand returns it if necessary
	/// </summary>
	public static JSONNode CheckForAdditionalArray(JSONNode inNode) {
		// An array entry resolves to its first element; any other node is returned as is.
		return inNode.AsArray != null ? inNode[0] : inNode;
	}

	public static ZPDecoType GetDecoType(int inTid) {
		var decoNode = GameClass.Obj.ZenPondDecorationData[inTid];
		decoNode = CheckForAdditionalArray(decoNode);
		return GetDecoType(decoNode);
	}
	/// <summary>
	/// UsdEstimate is checked first, so an entry with both keys counts as IAP.
	/// </summary>
	public static ZPDecoType GetDecoType(JSONNode inJson) {
		ZPDecoType decoType;
		if(inJson.ContainsKey("UsdEstimate")) {
			decoType = ZPDecoType.IAP;
		} else if(inJson.ContainsKey("essencePrice")) {
			decoType = ZPDecoType.ESSENCE;
		} else {
			decoType = ZPDecoType.NON_PURCHASABLE;
		}
		return decoType;
	}


	/// <summary>
	/// Returns the index field of the first entry found whose patternUnlockID equals the pattern;
	/// null when none matches.
	/// </summary>
	public static int? GetUnlockedDecorationTid(int inPatternId) {
		int? unlockedDecoTid = null;
		var decoToJson = GameClass.Obj.ZenPondDecorationData;
		foreach(var decoJson in decoToJson.Values) {
			var realDecoJson = CheckForAdditionalArray(decoJson);
			if(realDecoJson.ContainsKey("patternUnlockID") && realDecoJson["patternUnlockID"].AsInt == inPatternId) {
				unlockedDecoTid = realDecoJson["index"].AsInt;
				break;
			}
		}

		return unlockedDecoTid;
	}
}
