/// <summary>
/// Row data wrapping a single inbox item.
/// </summary>
public class ListItemDataInboxItemClass : ListItemDataBaseClass
{
	public InboxItemClass InboxItem;

	public ListItemDataInboxItemClass(InboxItemClass inInboxItem)
	{
		InboxItem = inInboxItem;
	}
}
