// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the store initialises with the products the
// game registers, on the engine loop, and every purchase fails.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>
		/// Answers on the engine loop: OnInitialized with a store holding the registered products, or
		/// OnInitializeFailed(NoProductsAvailable) when none is registered.
		/// </summary>
		public static void Initialize(IStoreListener inListener, ConfigurationBuilder inBuilder)
		{
			UnpaidStoreController controller = new UnpaidStoreController(inListener, inBuilder.products);
			EngineLoop.Post(() =>
			{
				if (controller.products.all.Length == 0)
				{
					inListener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					inListener.OnInitialized(controller, new UnpaidExtensionProvider());
				}
			});
		}
	}
}
