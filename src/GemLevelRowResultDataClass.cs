/// <summary>
/// What crafting a recipe row gives: a gem (id holding symbol and colour) or the level's portal.
/// </summary>
public class GemLevelRowResultDataClass
{
	public GemItemType type = GemItemType.none;
	public int id;
}
