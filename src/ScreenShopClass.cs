/// <summary>
/// Shop menu, from which the currency and decoration shops open.
/// </summary>
public class ScreenShopClass : ScreenPanelBaseClass
{
}
