/// <summary>
/// Row data for one colour of a pattern, found by pattern and colour index, and whether it was
/// collected as koi or dragon.
/// </summary>
public class ListItemDataColourClass : ListItemDataBaseClass
{
	public enum CollectionStatus
	{
	    NONE = 0,
		KOI_COLLECTED = 1,
		DRAGON_COLLECTED = 2
	}

	public int PatternIndex;
	public int ColourIndex;
	public CollectionStatus CollectStatus;

	public ListItemDataColourClass(int inPatternIndex, int inColourIndex, CollectionStatus inCollectStatus)
	{
		PatternIndex = inPatternIndex;
		ColourIndex = inColourIndex;
		CollectStatus = inCollectStatus;
	}
}
