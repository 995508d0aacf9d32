/*
 * Premium shop row data built from one product's JSON entry, with the store identifier and
 * localized price passed in. It reads the index, type, image, quantity, optional user flag, koi
 * pattern, end time and banner fields. It finishes by building a localized description with
 * placeholders filled in.
 */
using System;
using System.Collections.Generic;
using lib.locale;
using lib.utils;
using SimpleJSON;
using UnityEngine;

public class ListItemDataPremiumClass : ListItemDataBaseClass
{
	public const string INCENTIVISED_ADS = "incentivisedAds";
	public const string IAP_NONE = "iapNone";
	public const string IAP_PEARLS = "inAppPurchase";
	public const string IAP_ESSENCE = "iapEssence";
	public const string IAP_DECO = "iapDeco";

	public readonly int Index = -1;
	public readonly int PurchaseQty;
	/// <summary>
	/// Stays -1 unless validity_either sets it, and the shop list treats -1 as never expiring.
	/// </summary>
	public readonly int ProductEndTime = -1;
	public readonly int UserFlag;

	public readonly string BannerId;
	public readonly string Type;
	public readonly string Banner;
	public readonly string Identifier;
	public readonly string Price;
	public readonly string Description;
	public readonly string IconName;
	public readonly string PercentageExtra;

	/// <summary>
	/// Null when the JSON has no koi key.
	/// </summary>
	public readonly int? KoiPatternId;

	public Sprite Icon;

	public ListItemDataPremiumClass(JSONClass inJsonData, string inIdentifier = null, string inLocalizedPrice = null)
	{
		Index = inJsonData["index"].AsInt;
		Type = inJsonData["type"].Value;
		Identifier = inIdentifier;
		Price = inLocalizedPrice;
		IconName = inJsonData["image"].Value;
		PurchaseQty = inJsonData["quantity"].AsInt;

		if (inJsonData.ContainsKey("userflag"))
			UserFlag = inJsonData["userflag"].AsInt;

		if (inJsonData.ContainsKey("koi"))
			KoiPatternId = inJsonData["koi"].AsInt;
				
		//grab block times
		int startTime = 0;
		if (inJsonData.ContainsKey("validity_either"))
			GameShopClass.GetProductStartAndEndTime(inJsonData["validity_either"], ref ProductEndTime, ref startTime);

		//grab special offers info
		if (inJsonData.ContainsKey("banner"))
		{
			Banner = inJsonData["banner"].Value;
			BannerId = inJsonData["bannerId"].Value;
			// percentageExtra is read only when a banner exists.
			if (inJsonData.ContainsKey("percentageExtra"))
				PercentageExtra = inJsonData["percentageExtra"].Value;
		}
		Description = GetDescription(inJsonData, Index, PurchaseQty);
	}

	//helper function to populate description labels containing placeholders
	string GetDescription(JSONNode inJsonData, int inIndex, int inPurchaseQty)
	{
		//at this stage, should have a known i10n key.
		string rawDescription = inJsonData["desc"];
		// Each placeholder found is replaced in the text and its value is added, in order, as a
		// format argument. For example, "Get {0:quantity} pearls" with quantity 50 becomes "Get 50
		// pearls" with arguments ["50"]. A {0:koiName} placeholder takes the pattern name for the
		// koi id.
		List<string> listOfStrings = new List<string>();

		if (rawDescription.Contains("{0:koiName}"))
		{
			//check koi exists
			string koiName = (global::FishNamesClass.PatternName(inJsonData["koi"].AsInt));
			rawDescription = rawDescription.Replace("{0:koiName}", koiName);
			listOfStrings.Add(koiName);
		}

		string quantity = inPurchaseQty.ToString();
		if (rawDescription.Contains("{0:quantity}"))
		{
			rawDescription = rawDescription.Replace("{0:quantity}", quantity);
			listOfStrings.Add(quantity);
		}
		if (rawDescription.Contains("{1:quantity}"))
		{
			rawDescription = rawDescription.Replace("{1:quantity}", quantity);
			listOfStrings.Add(quantity);
		}

		// The filled-in text is the fallback for the key under "ids", with the collected values as
		// arguments.
		return Loc.T(rawDescription, inJsonData["ids"], listOfStrings.ToArray());
	}


}
