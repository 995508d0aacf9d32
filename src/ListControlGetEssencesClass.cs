/*
 * Essence shop list; its products come from the game's essence item data.
 */
using SimpleJSON;

public class ListControlGetEssencesClass : ListControlPremiumShopBaseClass
{
	protected override JSONNode GetIAPItemData()
	{
		return GameClass.Obj.GetItemDataEssences();
	}
}
