using System;
using lib.locale;

/// <summary>
/// Pearls currency shop, with the rewarded-video row among the packs.
/// </summary>
public class ScreenShopGetPearlsClass : ScreenShopGetCurrencyBaseClass
{
	protected override string GetLocalisedHeader()
	{
		return Loc.T("Pearls", "IDS_SHOP_PEARLS_BUTTON_LABEL");
	}

	protected override Type ListControlType
	{
		get { return typeof(ListControlGetPearlsClass); }
	}

	protected override Type ListItemType
	{
		get { return typeof(ListItemPearlsClass); }
	}
}
