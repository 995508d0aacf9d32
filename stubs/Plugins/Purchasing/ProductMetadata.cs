// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: what the store tells of a
// product. No store is reached, so a price is plainly none: localizedPrice 0 and an empty price string.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		internal ProductMetadata(string inPriceString, string inTitle, string inCurrencyCode, decimal inLocalizedPrice)
		{
			localizedPriceString = inPriceString;
			localizedTitle = inTitle;
			isoCurrencyCode = inCurrencyCode;
			localizedPrice = inLocalizedPrice;
		}

		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
	}
}
