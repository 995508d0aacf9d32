// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: it offers no store extensions.
namespace UnityEngine.Purchasing
{
	internal class UnpaidExtensionProvider : IExtensionProvider
	{
	}
}
