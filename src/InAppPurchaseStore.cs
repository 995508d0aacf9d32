using System.Globalization;
using lib.inGameStore;
using lib.locale;
using SimpleJSON;
using UnityEngine.Purchasing;

/// <summary>
/// The store as the shop screens see it: products with their price text, purchases, and the
/// events raised once the server has credited a purchase.
/// </summary>
public static class InAppPurchaseStore
{
	public delegate void ReceiptValidationHandler();
	public delegate void PurchaseSuccessHandler(URLVariables inData);

	/// <summary>
	/// Raised after every purchase the server credited, so shop lists can re-check their products.
	/// </summary>
	public static ReceiptValidationHandler ReceiptValidationEvent;

	/// <summary>
	/// Raised with the server's reply (productId, productType, pc, ec) to a credited purchase.
	/// </summary>
	public static event PurchaseSuccessHandler PurchaseSuccessEvent;

	private const string PRICE_ESTIMATE_CURRENCY = "USD";

	/// <summary>
	/// Null when the store does not know the id. A price the store does not give is taken from the
	/// item's UsdEstimate.
	/// </summary>
	public static ProductClass GetProductByIdentifier(string inId)
	{
		JSONNode json;
		Product product = IAP.Obj.GetStoreProduct(inId, out json);
		if (product == null)
		{
			return null;
		}

		ProductMetadata metadata = product.metadata;
		string currencyCode = metadata.isoCurrencyCode;
		decimal price = metadata.localizedPrice;
		if (price <= 0 && json != null && json.ContainsKey("UsdEstimate"))
		{
			currencyCode = PRICE_ESTIMATE_CURRENCY;
			price = decimal.Parse(json["UsdEstimate"].Value, CultureInfo.InvariantCulture);
		}

		string rawPrice = price.ToString("0.00", CultureInfo.InvariantCulture);
		string localizedPrice = metadata.localizedPriceString;
		CurrencyClass currency = new CurrencyClass(currencyCode == null ? string.Empty : currencyCode);
		if (string.IsNullOrEmpty(localizedPrice) && currency.IsValid)
		{
			localizedPrice = currency.Pre ? currency.Symbol + rawPrice : rawPrice + " " + currency.Symbol;
		}
		if (string.IsNullOrEmpty(localizedPrice))
		{
			localizedPrice = rawPrice;
		}

		int index = json != null ? json["index"].AsInt : 0;
		string name = json != null ? json["name"].Value : metadata.localizedTitle;
		string action = json != null ? json["type"].Value : string.Empty;
		return new ProductClass(index, inId, name, rawPrice, localizedPrice, action);
	}

	public static void BuyConsumable(string inProductId, string inProductType)
	{
		IAP.Obj.BuyProduct(inProductId, inProductType);
	}

	public static void FirePurchaseSuccess(URLVariables inData)
	{
		if (ReceiptValidationEvent != null)
		{
			ReceiptValidationEvent();
		}
		if (PurchaseSuccessEvent != null)
		{
			PurchaseSuccessEvent(inData);
		}
	}
}
