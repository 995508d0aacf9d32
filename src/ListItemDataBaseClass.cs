/// <summary>
/// Empty common base type for list item data classes.
/// </summary>
public class ListItemDataBaseClass
{
}
