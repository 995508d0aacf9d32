/*
 * Premium list row whose default icon is the small essence sprite.
 */
using AssetBundles;
using UnityEngine;

public class ListItemEssenceClass : ListItemPremiumBaseClass
{
	protected override Sprite DefaultSprite()
	{
		return AssetBundleManager.LoadSprite("zkassets", "essence-smallest");
	}
}
