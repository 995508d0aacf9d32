using AssetBundles;
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base row that shows a koi preview built from a fish's genetics.
/// </summary>
public class ListItemFishBaseClass : ListItemBaseClass
{
	[SerializeField]
	protected Image _uiKoi;

	/// <summary>
	/// Builds the koi preview: the skin pattern of the genetics from the skins bundle. The sprite
	/// is left empty when the bundle holds no skin of that pattern.
	/// </summary>
	protected void CreateFishFromGenetics(GeneticsClass inGenetics)
	{
		if (inGenetics != null)
		{
			_uiKoi.sprite = AssetBundleManager.LoadSprite(GameClass.SKINS_ASSETBUNDLE_NAME, "koiSkin" + Common.ZeroPad(inGenetics.SkinPatternIndex, 2), true);
		}
		else
		{
			_uiKoi.sprite = null;
		}
	}
}
