// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the store-specific extensions, of which it offers none.
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
	}
}
