/*
 * Draws a dragon in the UI by combining skinned meshes and giving the result its own material,
 * tinted with base and pattern colours and textured with a pattern sprite from an asset bundle;
 * the silhouette state shows a flat image instead. SetColorsAndSkin stores its inputs and tries to
 * build at once. If the combiner cannot be used yet, Update retries with the stored values every
 * frame until a build succeeds. The alpha property reads and writes the combined material's alpha,
 * and the four shader property IDs are computed once and shared by every instance.
 */
using AssetBundles;
using lib.utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DragonAnimatedImageClass : DragonUIRepresentation {
	[SerializeField] private Image _baseImage;

	[FormerlySerializedAs("_SkinnedMeshCombiner")]
	[SerializeField]
	private SkinnedMeshCombiner _skinnedMeshCombiner;
	private SkinnedMeshRenderer _bodySpriteMeshInstance;
	private int _lastKnownPatternIndex;
	/// <summary>
	/// Set by SetColorsAndSkin and cleared only once a combine gets past the early return, so
	/// Update keeps retrying until then.
	/// </summary>
	private bool _flagSetColorsAndSkinCalled;

	[SerializeField] private float _initAlpha = 1f;

	private static readonly string _baseColourShaderPropertyName = "_BaseColor";
	private static readonly string _spotColourShaderPropertyName = "_SpotColor";
	private static readonly string _spotTextureShaderPropertyName = "_SpotTex";
	private static readonly string _alphaValueShaderPropertyName = "_Alpha";
	private static int _baseColourShaderPropertyID;
	private static int _spotColourShaderPropertyID;
	private static int _spotTextureShaderPropertyID;
	private static int _alphaValueShaderPropertyID;
	private static bool _hasShaderHashBeenComputed = false;

	[FormerlySerializedAs("sortingOrder")]
	[SerializeField]
	private int _sortingOrder = 1;

	private Color _lastKnownBaseColor= Color.white;
	private Color _lastKnownPatternColor= Color.red;

	private void Update() {
		if(_flagSetColorsAndSkinCalled){
			CombineMeshAndSetColoursAndSkin(_lastKnownBaseColor, _lastKnownPatternColor, _lastKnownPatternIndex, _initAlpha);
		}
	}

	public override void SetColorsAndSkin(Color inBaseColor, Color inPatternColor, int inPatternIndex) {
		_flagSetColorsAndSkinCalled =true;

		_lastKnownBaseColor =inBaseColor;
		_lastKnownPatternColor =inPatternColor;
		_lastKnownPatternIndex =inPatternIndex;

		CombineMeshAndSetColoursAndSkin(inBaseColor, inPatternColor, inPatternIndex, _initAlpha);
	}

		private static void ComputeShaderHash() {
		if (_hasShaderHashBeenComputed)
			return;
		_hasShaderHashBeenComputed = true;
		_baseColourShaderPropertyID = Shader.PropertyToID (_baseColourShaderPropertyName);
		_spotColourShaderPropertyID = Shader.PropertyToID (_spotColourShaderPropertyName);
		_spotTextureShaderPropertyID = Shader.PropertyToID (_spotTextureShaderPropertyName);
			_alphaValueShaderPropertyID = Shader.PropertyToID(_alphaValueShaderPropertyName);
	}

	private void CombineMeshAndSetColoursAndSkin(
		Color inBaseColor,
		Color inPatternColor,
		int inPatternIndex,
		float inAlpha)
	{
		// Re-activates the combiner, which SetSilhouette hides, before testing whether it can be
		// used.
		_skinnedMeshCombiner.gameObject.SetActive(true);
		// Returns with the retry flag still set, so Update calls this again next frame with the
		// stored values.
		if (!_skinnedMeshCombiner.isActiveAndEnabled && !_skinnedMeshCombiner.isMeshCombined) {
			return;
		}
		_flagSetColorsAndSkinCalled =false;

		if (_baseImage != null)
			_baseImage.gameObject.SetActive(false);

		// Set the order
		_skinnedMeshCombiner.CombinedMeshSortingOrder = _sortingOrder;
		// Create the Mesh
		_skinnedMeshCombiner.CombineMesh();

		_bodySpriteMeshInstance = _skinnedMeshCombiner.GetComponent<SkinnedMeshRenderer>();

		// Instantiate a New Material
		var newMaterial = new Material(_bodySpriteMeshInstance.sharedMaterial);
		ComputeShaderHash();
		// The new material is a copy of the current shared one, so the colour and texture edits
		// below change this renderer's own material rather than one it was sharing.
		_bodySpriteMeshInstance.sharedMaterial = newMaterial;

		//EDIT Data
		_bodySpriteMeshInstance.sharedMaterial.SetColor(_baseColourShaderPropertyID, inBaseColor);
		_bodySpriteMeshInstance.sharedMaterial.SetColor(_spotColourShaderPropertyID, inPatternColor);
		var patternSprite = AssetBundleManager.LoadSprite(
			"zk2_server_skins",
			"dragonSkin" + Common.ZeroPad(inPatternIndex));
		// When the sprite is not found, the material keeps whatever texture it was copied with.
		if (patternSprite != null) {
			_bodySpriteMeshInstance.sharedMaterial.SetTexture(_spotTextureShaderPropertyID, patternSprite.texture);
		}

		alpha = inAlpha;
	}

		public override float alpha {
		get {
			if (!_hasShaderHashBeenComputed)
				ComputeShaderHash();
			// Returns 0 until a combined mesh renderer has been found.
			return _bodySpriteMeshInstance != null ? _bodySpriteMeshInstance.sharedMaterial.GetFloat(_alphaValueShaderPropertyID) : 0f;
		}
		set {
			if (!_hasShaderHashBeenComputed)
				ComputeShaderHash();
			if (_bodySpriteMeshInstance != null) _bodySpriteMeshInstance.sharedMaterial.SetFloat(_alphaValueShaderPropertyID, value);
		}
	}

	public override void SetSilhouette() {
		if (_baseImage != null){
			_baseImage.gameObject.SetActive(true);
		}
		if (_skinnedMeshCombiner != null){
			_skinnedMeshCombiner.gameObject.SetActive(false);
		}
	}
}
