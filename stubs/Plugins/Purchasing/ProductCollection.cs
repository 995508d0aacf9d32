// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the products of the initialised store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly Dictionary<string, Product> _byId = new Dictionary<string, Product>();

		internal ProductCollection(Product[] inProducts)
		{
			all = inProducts;
			foreach (Product product in inProducts)
			{
				_byId[product.definition.id] = product;
			}
		}

		public Product[] all { get; private set; }

		public Product WithID(string inId)
		{
			Product product;
			return inId != null && _byId.TryGetValue(inId, out product) ? product : null;
		}
	}
}
