/// <summary>
/// Row data for a fish slot: its genetics and whether the slot is unlocked.
/// </summary>
public class ListItemDataFishSlotClass : ListItemDataBaseClass
{
	public GeneticsClass Genetics;
	public bool Unlocked;

	public ListItemDataFishSlotClass(GeneticsClass inGenetics, bool inUnlocked)
	{
		Genetics = inGenetics;
		Unlocked = inUnlocked;
	}
}
