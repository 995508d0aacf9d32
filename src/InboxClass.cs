using System.Collections.Generic;

/// <summary>
/// The player's inbox as the server last sent it: items separated by ';' (see InboxItemClass).
/// The server keeps the order, so new items come last.
/// </summary>
public class InboxClass
{
	private const char ITEM_SEPARATOR = ';';

	private readonly List<InboxItemClass> _items = new List<InboxItemClass>();

	public int length
	{
		get { return _items.Count; }
	}

	/// <summary>
	/// Items whose claim is waiting for the server.
	/// </summary>
	public int PendingCount
	{
		get
		{
			int count = 0;
			foreach (InboxItemClass item in _items)
			{
				if (item.PendingResponse)
				{
					count++;
				}
			}
			return count;
		}
	}

	public InboxItemClass ItemAt(int inIndex)
	{
		return _items[inIndex];
	}

	/// <summary>
	/// Takes the server's whole inbox; an item kept from before keeps its object, so a claim in
	/// progress stays marked.
	/// </summary>
	public void FromString(string inInboxData)
	{
		List<InboxItemClass> items = new List<InboxItemClass>();
		foreach (string itemString in inInboxData.Split(ITEM_SEPARATOR))
		{
			if (itemString.Length == 0)
			{
				continue;
			}
			InboxItemClass item = InboxItemClass.FromString(itemString);
			if (item == null)
			{
				GameClass.HandleError("InboxClass.FromString: bad item " + itemString, true);
				continue;
			}
			InboxItemClass existing = _items.Find(x => x.Id == item.Id);
			items.Add(existing != null ? existing : item);
		}
		_items.Clear();
		_items.AddRange(items);
	}

	public void RemoveItem(InboxItemClass inItem)
	{
		_items.Remove(inItem);
	}

	public void RemoveAllItems()
	{
		_items.Clear();
	}
}
