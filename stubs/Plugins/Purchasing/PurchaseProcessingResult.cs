// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: what ProcessPurchase answers.
namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Pending
	}
}
