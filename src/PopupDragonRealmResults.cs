/// <summary>
/// Popup of the results of a visit to the dragon realm. Listeners of OnEssenceIncremented hear of
/// each amount of essence collected there.
/// </summary>
public class PopupDragonRealmResults : PopupBaseClass
{
	public delegate void EssenceIncrementedHandler(int inAmount);

	public static event EssenceIncrementedHandler OnEssenceIncremented;
}
