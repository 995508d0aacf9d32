// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: a store in which every purchase fails, on the engine loop.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	internal class UnpaidStoreController : IStoreController
	{
		private readonly IStoreListener _listener;

		public UnpaidStoreController(IStoreListener inListener, IEnumerable<ProductDefinition> inDefinitions)
		{
			_listener = inListener;
			List<Product> registered = new List<Product>();
			foreach (ProductDefinition definition in inDefinitions)
			{
				registered.Add(new Product(definition, new ProductMetadata("", "", "", 0m), true));
			}
			products = new ProductCollection(registered.ToArray());
		}

		public ProductCollection products { get; private set; }

		/// <summary>
		/// Billing is unavailable: every purchase fails with PurchasingUnavailable.
		/// </summary>
		public void InitiatePurchase(Product inProduct)
		{
			EngineLoop.Post(() => _listener.OnPurchaseFailed(inProduct, PurchaseFailureReason.PurchasingUnavailable));
		}

		/// <summary>
		/// No purchase is ever pending, so there is nothing to confirm.
		/// </summary>
		public void ConfirmPendingPurchase(Product inProduct)
		{
		}
	}
}
