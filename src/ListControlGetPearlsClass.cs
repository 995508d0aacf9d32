using SimpleJSON;

/// <summary>
/// Pearls shop list; its products come from the game's pearls item data, where the free
/// rewarded-video entry sits beside the priced packs.
/// </summary>
public class ListControlGetPearlsClass : ListControlPremiumShopBaseClass
{
	protected override JSONNode GetIAPItemData()
	{
		return GameClass.Obj.GetItemDataPearls();
	}

	/// <summary>
	/// The video entry needs no store product; it is offered once the player has logged in on
	/// enough days for rewarded ads and the ads manager exists.
	/// </summary>
	protected override ListItemDataPremiumClass CreateItemData(JSONNode inJson)
	{
		if (inJson["type"].Value == ListItemDataPremiumClass.INCENTIVISED_ADS)
		{
			if (AdsManager.Obj != null && GameClass.Obj.HaveEnoughLoginDaysPassedForRewardedAds)
			{
				return new ListItemDataPremiumClass(inJson.AsObject);
			}
			return null;
		}
		return base.CreateItemData(inJson);
	}
}
