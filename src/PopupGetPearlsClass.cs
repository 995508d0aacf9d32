/// <summary>
/// Pearls shop opened as a popup, for example from a gift or a contest.
/// </summary>
public class PopupGetPearlsClass : PopupBaseClass
{
}
