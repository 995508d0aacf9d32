/// <summary>
/// Row data pairing one egg with a count.
/// </summary>
public class ListItemDataEggClass : ListItemDataBaseClass
{
	public EggDataClass Egg;
	public int EggCount;
}
