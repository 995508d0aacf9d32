/// <summary>
/// Row data for one pattern: its index, bit mask, rarity and a flag for just completed.
/// </summary>
public class ListItemDataPatternClass : ListItemDataBaseClass
{
	public int Index;
	public uint PatternMask;
	public bool Rare;
	public bool JustCompleted;

	public ListItemDataPatternClass(int inIndex, uint inPatternMask, bool inRare, bool inJustCompleted)
	{
		Index = inIndex;
		PatternMask = inPatternMask;
		Rare = inRare;
		JustCompleted = inJustCompleted;
	}
}
