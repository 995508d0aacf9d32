using System;

/// <summary>
/// One gift or reward waiting in the inbox. The server's form is
/// "id~type~value~senderUid~senderFbid~genetics"; ToString gives the id, which session actions
/// name the item by. An empty sender means a purchase, "NORRATRA" the game itself.
/// </summary>
public class InboxItemClass
{
	public enum ItemType
	{
		fish,
		pearls,
		essence
	}

	private const char FIELD_SEPARATOR = '~';

	public string Id;
	public ItemType Type;
	public int Value;
	public string SenderUid;
	public string SenderFbid;
	public GeneticsClass Genetics;
	/// <summary>
	/// Set while a claim of this item waits for the server.
	/// </summary>
	public bool PendingResponse;

	/// <summary>
	/// Null when the string is not an item.
	/// </summary>
	public static InboxItemClass FromString(string inItem)
	{
		string[] fields = inItem.Split(FIELD_SEPARATOR);
		ItemType type;
		int value;
		if (fields.Length < 6 || !Enum.TryParse(fields[1], out type) || !int.TryParse(fields[2], out value))
		{
			return null;
		}

		InboxItemClass item = new InboxItemClass();
		item.Id = fields[0];
		item.Type = type;
		item.Value = value;
		item.SenderUid = fields[3];
		item.SenderFbid = fields[4];
		if (type == ItemType.fish)
		{
			item.Genetics = GeneticsClass.MakeFromString(fields[5]);
		}
		return item;
	}

	public override string ToString()
	{
		return Id;
	}
}
