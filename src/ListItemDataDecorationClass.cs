/*
 * Read-only decoration row data: its JSON entry and its promotion glow flag.
 */
using SimpleJSON;

public class ListItemDataDecorationClass : ListItemDataBaseClass
{
	public readonly JSONNode JsonData;
	public readonly bool Glow;

	public ListItemDataDecorationClass(JSONNode inJson, bool inPromotionGlow)
	{
		JsonData = inJson;
		Glow = inPromotionGlow;
	}
}
