using lib.locale;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Achievements screen: one row for each achievement of GameServicesData, with its progress and
/// whether it was just unlocked from GameData.
/// </summary>
public class ScreenAchievementsClass : ScreenPanelBaseClass
{
	[SerializeField] private ListCollectionBaseClass _achievementsList;
	[SerializeField] private ListItemAchievementsClass _listItemPrefab;

	protected override void Initialise()
	{
		_headerTitle = Loc.T("Achievements", "IDS_ACHIEVEMENTS");
		base.Initialise();
		// The row's unlock mark starts hidden; a row shows it for an achievement just unlocked.
		_listItemPrefab.transform.Find("_redDotImage").gameObject.SetActive(false);
		_listItemPrefab.gameObject.SetActive(false);
		_achievementsList.Initialise();
	}

	/// <summary>
	/// The rows are made each time the screen enters the stack; an achievement counts as just
	/// unlocked only the first time it is shown.
	/// </summary>
	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive && inMode == Mode.Add)
		{
			_achievementsList.RunTimeReset();
			GameDataClass gameData = GameClass.Obj.GameData;
			JSONArray achievements = GameClass.Obj.GameServicesData["achievements"].AsArray;
			for (int i = 0; i < achievements.Count; i++)
			{
				JSONNode achievement = achievements[i];
				bool justUnlocked = gameData.GetAchievementsRecentlyUnlocked().IsSet(i);
				_achievementsList.AddItemFromPrefab(_listItemPrefab, new ListItemDataAchievementClass(achievement["displayName"].Value, achievement["description"].Value, achievement["icon"].Value, gameData.GetRewardsData(achievement["rewards"].Value), gameData.GetAchievementProgress(i), justUnlocked));
			}
			gameData.ResetAchievementsRecentlyUnlocked();
		}
	}
}
