// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the kinds of product.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}
}
