// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: what the game registers for a product; equal when the ids are.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string inId)
		{
			id = inId;
		}

		public string id { get; private set; }

		public override bool Equals(object inOther)
		{
			ProductDefinition other = inOther as ProductDefinition;
			return other != null && id == other.id;
		}

		public override int GetHashCode()
		{
			return id == null ? 0 : id.GetHashCode();
		}
	}
}
