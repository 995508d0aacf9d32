/// <summary>
/// Essence shop opened as a popup.
/// </summary>
public class PopupGetEssenceClass : PopupBaseClass
{
}
