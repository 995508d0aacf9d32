/// <summary>
/// Info panel announcing a koi new to the collection, by its pattern name; a rare koi is marked
/// with a star.
/// </summary>
public class InfoPanelCollectionAlertClass : InfoPanelBaseClass
{
	private string _message;

	public void Initialise(int inCollectionEventType, int inPatternIndex, int inColourSpot, int inColourBase)
	{
		bool rare = inColourSpot >= 4;
		_message = FishNamesClass.PatternName(inPatternIndex) + (rare ? " *" : string.Empty);
		Initialise(InfoPanelControllerClass.DEFAULT_DISPLAY_SECONDS);
	}

	protected override string GetMessage()
	{
		return _message;
	}
}
