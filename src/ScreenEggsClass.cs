/// <summary>
/// Egg list screen.
/// </summary>
public class ScreenEggsClass : ScreenPanelBaseClass
{
}
