// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: why a purchase failed.
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		UserCancelled
	}
}
