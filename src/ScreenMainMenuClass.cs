/// <summary>
/// Main menu, the screen at the bottom of the stack once the game has started.
/// </summary>
public class ScreenMainMenuClass : ScreenPanelBaseClass
{
}
