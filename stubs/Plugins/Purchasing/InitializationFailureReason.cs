// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: why initialising failed.
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}
}
