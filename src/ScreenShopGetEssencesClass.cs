/*
 * Supplies the localised "Essence" header for the base currency shop screen.
 */
using lib.locale;

public class ScreenShopGetEssencesClass : ScreenShopGetCurrencyBaseClass
{
	#region private methodss
	protected override string GetLocalisedHeader()
	{
		return Loc.T("Essence", "IDS_SHOP_ESSENCE_BUTTON_LABEL");
	}
	#endregion
}
