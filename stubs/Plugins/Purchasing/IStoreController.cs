// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the initialised store.
namespace UnityEngine.Purchasing
{
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product inProduct);
		void ConfirmPendingPurchase(Product inProduct);
	}
}
