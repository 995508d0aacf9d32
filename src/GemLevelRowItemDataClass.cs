/// <summary>
/// One item of a recipe row: the ids it may be (ids, from GemsData), the one chosen
/// (progressIdIndex and id), how many are collected (count) and whether it is a prey or a gem.
/// </summary>
public class GemLevelRowItemDataClass
{
	public int progressIdIndex;
	public int[] ids;
	public int id;
	public int count;
	public GemItemType type = GemItemType.none;

	/// <summary>
	/// Takes the GemsData "type" of the item: "gem" or "prey"; anything else is none.
	/// </summary>
	public void SetGemType(string inType)
	{
		switch (inType)
		{
			case "gem":
				type = GemItemType.gem;
				break;
			case "prey":
				type = GemItemType.prey;
				break;
			default:
				type = GemItemType.none;
				break;
		}
	}
}
