// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: the products the game registers before initialising.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		private ConfigurationBuilder()
		{
			products = new HashSet<ProductDefinition>();
		}

		public static ConfigurationBuilder Instance(IPurchasingModule inFirst, params IPurchasingModule[] inRest)
		{
			return new ConfigurationBuilder();
		}

		public HashSet<ProductDefinition> products { get; private set; }

		/// <summary>
		/// A product registered twice keeps its first definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string inId, ProductType inType)
		{
			products.Add(new ProductDefinition(inId));
			return this;
		}
	}
}
