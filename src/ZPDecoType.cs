/// <summary>
/// How a zen pond decoration is bought: with money through the store, with essence, or not at all
/// (claimed or given).
/// </summary>
public enum ZPDecoType
{
	IAP,
	ESSENCE,
	NON_PURCHASABLE
}
