/*
 * The shop's rules: which products of the item data may be offered now, and spending pearls and
 * essence. A spend is checked against the player's balance, taken from it at once and sent to the
 * server as a session action, which the server applies to its own balance.
 */
using lib.locale;
using SimpleJSON;

public static class GameShopClass
{
	private const string ACTION_BUY_SLOT = "BUY_SLOT";
	private const string ACTION_HATCH_NOW = "HATCH_NOW";

	private const int STARTING_SLOT_COUNT = 2;

	/// <summary>
	/// A product with a platform is offered on that platform only.
	/// </summary>
	public static bool IsProductValidForDevice(JSONNode inProduct)
	{
		return !inProduct.ContainsKey("platform") || inProduct["platform"].Value == DeviceDetailsClass.Obj.Platform;
	}

	/// <summary>
	/// A product with a userflag is sold once: the server sets that preference bit when it is
	/// bought.
	/// </summary>
	public static bool IsUniqueProductAlreadyOwned(JSONNode inProduct)
	{
		return inProduct.ContainsKey("userflag") && (GameClass.Obj.GameData.PreferenceFlags & inProduct["userflag"].AsInt) != 0;
	}

	/// <summary>
	/// True without a validity_either window, or while the server time is inside it.
	/// </summary>
	public static bool IsProductPermanentOrIsStillValid(JSONNode inProduct)
	{
		if (!inProduct.ContainsKey("validity_either"))
		{
			return true;
		}
		int endTime = -1;
		int startTime = 0;
		GetProductStartAndEndTime(inProduct["validity_either"], ref endTime, ref startTime);
		int now = GameClass.Obj.ServerTimeNow;
		return now >= startTime && (endTime == -1 || now <= endTime);
	}

	/// <summary>
	/// Reads a validity window {"start": unix seconds, "end": unix seconds}; a missing end is -1.
	/// </summary>
	public static void GetProductStartAndEndTime(JSONNode inValidity, ref int outEndTime, ref int outStartTime)
	{
		outStartTime = inValidity.ContainsKey("start") ? inValidity["start"].AsInt : 0;
		outEndTime = inValidity.ContainsKey("end") ? inValidity["end"].AsInt : -1;
	}

	/// <summary>
	/// Special offers are the products with a banner.
	/// </summary>
	public static bool IsSpecialOfferProduct(JSONNode inProduct)
	{
		return inProduct.ContainsKey("banner");
	}

	/// <summary>
	/// An offer is valid inside its window and until bought; other products always are.
	/// </summary>
	public static bool IsSpecialOfferProductValid(JSONNode inProduct)
	{
		return !IsSpecialOfferProduct(inProduct) || (IsProductPermanentOrIsStillValid(inProduct) && !IsUniqueProductAlreadyOwned(inProduct));
	}

	/// <summary>
	/// Offers one more koi slot for the next price of the slot price list.
	/// </summary>
	public static void AskBuyFishSlot()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		string[] prices = GameClass.Obj.SlotPriceList;
		if (gameData.FishSlotCount >= GameDataClass.MAX_SLOTS || prices == null || prices.Length == 0)
		{
			AlertManager.ShowAlertOk(Loc.T("You have no free koi slots.", "IDS_NO_FREE_KOI_SLOTS"), null, AlertClass.Type.ALERT_STOP);
			return;
		}

		int priceIndex = System.Math.Min(System.Math.Max(gameData.FishSlotCount - STARTING_SLOT_COUNT, 0), prices.Length - 1);
		int price = int.Parse(prices[priceIndex].Trim());
		string priceText = Loc.T(price + " pearls", "IDS_MANY_PEARLS", price.ToString());
		AlertManager.ShowAlertYesNo(
			Loc.T("You have no free koi slots. Buy another koi slot for " + priceText + "?", "IDS_BUY_KOI_SLOT_MESSAGE", priceText),
			Loc.T("Koi slots", "IDS_BUY_KOI_SLOT_TITLE"),
			AlertClass.Type.ALERT_INFO,
			() => BuyFishSlot(price));
	}

	private static void BuyFishSlot(int inPrice)
	{
		if (SpendPearls(inPrice, ACTION_BUY_SLOT + "|" + inPrice, ServerInterfaceClass.DeliveryType.Guaranteed))
		{
			GameClass.Obj.GameData.FishSlotCount++;
			GameClass.Obj.CommunicationsTickHandler();
		}
	}

	/// <summary>
	/// Hatches an incubating egg at once for its pearl cost; false when the player cannot pay.
	/// </summary>
	public static bool BuyHatchNow(EggDataClass inEgg)
	{
		if (inEgg == null)
		{
			return false;
		}
		int cost = inEgg.HatchNowCost;
		if (SpendPearls(cost, ACTION_HATCH_NOW + "|" + inEgg.Egid + "|" + cost, ServerInterfaceClass.DeliveryType.Guaranteed))
		{
			GameClass.Obj.CommunicationsTickHandler();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Spends inEssencePrice essence on item inTid and queues inItemCode + inPayload as a session
	/// action; false, after telling the player, when the essence is not enough.
	/// </summary>
	public static bool BuyEssenceItem(string inItemCode, string inPayload, int inEssencePrice, int inTid, int inFid, ServerInterfaceClass.DeliveryType inDeliveryType)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		if (gameData.EssenceCurrency < inEssencePrice)
		{
			AlertManager.ShowAlertOk(Loc.T("You don't have enough essence.", "IDS_NOT_ENOUGH_ESSENCE"), null, AlertClass.Type.ALERT_INFO);
			return false;
		}
		gameData.EssenceCurrency -= inEssencePrice;
		AddShopAction(inItemCode + inPayload, inDeliveryType);
		FirebaseAnalyticsClass.LogCustomEvent(GameClass.EVENT_SPEND_ESSENCES, inItemCode, inTid.ToString() + (inFid >= 0 ? "|" + inFid : string.Empty));
		return true;
	}

	private static bool SpendPearls(int inPrice, string inAction, ServerInterfaceClass.DeliveryType inDeliveryType)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		if (gameData.PremiumCurrency < inPrice)
		{
			AlertManager.ShowAlertOk(Loc.T("You don't have enough pearls.", "IDS_NOT_ENOUGH_PEARLS"), null, AlertClass.Type.ALERT_INFO);
			return false;
		}
		gameData.PremiumCurrency -= inPrice;
		AddShopAction(inAction, inDeliveryType);
		FirebaseAnalyticsClass.LogCustomEvent(GameClass.EVENT_SPEND_PEARLS, "price", inPrice.ToString());
		return true;
	}

	private static void AddShopAction(string inAction, ServerInterfaceClass.DeliveryType inDeliveryType)
	{
		PondSessionClass session = GameClass.Obj.GameData.CurrentSession;
		session.AddAction(inAction);
		if (inDeliveryType == ServerInterfaceClass.DeliveryType.Guaranteed)
		{
			session.deliveryType = inDeliveryType;
		}
	}
}
