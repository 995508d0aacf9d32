using SimpleJSON;

/// <summary>
/// Info panel announcing an achievement just unlocked, by its display name.
/// </summary>
public class InfoPanelNewAchievementClass : InfoPanelBaseClass
{
	private string _achievementName;

	public void Initialise(int inAchievementIndex, JSONNode inAchievementData)
	{
		_achievementName = inAchievementData["displayName"].Value;
		Initialise(InfoPanelControllerClass.DEFAULT_DISPLAY_SECONDS);
	}

	protected override string GetMessage()
	{
		return _achievementName;
	}
}
