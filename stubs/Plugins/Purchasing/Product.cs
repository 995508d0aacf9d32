// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: one product of the store; no product ever has a receipt.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(ProductDefinition inDefinition, ProductMetadata inMetadata, bool inAvailableToPurchase)
		{
			definition = inDefinition;
			metadata = inMetadata;
			availableToPurchase = inAvailableToPurchase;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }

		public string receipt
		{
			get { return null; }
		}
	}
}
