/*
 * Shows a dragon as three stacked UI images: a tinted base, a tinted pattern carrying a skin
 * sprite from an asset bundle, and an overlay. The silhouette keeps only the base, black at 16%
 * opacity, and the next SetColorsAndSkin re-enables the other two.
 */
using System;
using lib.utils;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using DateTime = System.DateTime;

using System.Runtime.CompilerServices;

public class DragonImageClass : DragonUIRepresentation {

	[SerializeField] private Image _baseImage;
	[SerializeField] private Image _patternImage;
	[SerializeField] private Image _overlayImage;

	public override void SetColorsAndSkin(Color inBaseColor, Color inPatternColor, int inPatternIndex) {
		if(!_patternImage.enabled) {
			_patternImage.enabled = true;
			_overlayImage.enabled = true;
		}
		_baseImage.color = inBaseColor;
		_patternImage.color = inPatternColor;
		_patternImage.sprite = AssetBundleManager.LoadSprite("zk2_server_skins", "dragonSkin" + Common.ZeroPad(inPatternIndex));
	}

	public override void SetSilhouette() {
		var color = Color.black;
		color.a = 0.16f;
		_baseImage.color = color;
		_patternImage.enabled = false;
		_overlayImage.enabled = false;
	}
}
