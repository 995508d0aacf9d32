/// <summary>
/// One recipe row: its first item, its second item (null for a one-item row) and what crafting it
/// gives. Each stays null until the progress data sets it.
/// </summary>
public class GemLevelRowDataClass
{
	public GemLevelRowItemDataClass first;
	public GemLevelRowItemDataClass second;
	public GemLevelRowResultDataClass result;
}
