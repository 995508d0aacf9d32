/// <summary>
/// What an item of a crafting recipe is: a prey to eat, a gem to craft, or the portal a level ends
/// with; none before a type is set.
/// </summary>
public enum GemItemType
{
	none,
	prey,
	gem,
	portal
}
