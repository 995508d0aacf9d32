// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: a completed purchase handed to ProcessPurchase. The stand-in never
// makes one; its constructor is public (unlike Unity's) so that test code alone can.
namespace UnityEngine.Purchasing
{
	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product inPurchasedProduct)
		{
			purchasedProduct = inPurchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}
}
