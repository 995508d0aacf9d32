// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: a store module handed to ConfigurationBuilder.Instance.
namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}
}
