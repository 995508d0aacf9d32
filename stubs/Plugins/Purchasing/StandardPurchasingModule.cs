// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the standard store module.
namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return _instance;
		}
	}
}
