/// <summary>
/// Row data holding a single news entry's URL data string.
/// </summary>
public class ListItemDataNewsClass : ListItemDataBaseClass
{
	public string UrlData;

	public ListItemDataNewsClass(string inUrlData)
	{
		UrlData = inUrlData;
	}
}
