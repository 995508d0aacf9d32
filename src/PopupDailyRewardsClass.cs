using lib.locale;
using lib.utils;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup of the daily login reward. It shows the rewards of the player's login day, from PondData
/// rewards "dailyRewardNN" (or "dailyRewardDefault"); Claim grants them and tells the server with
/// the next communications tick.
/// </summary>
public class PopupDailyRewardsClass : PopupBaseClass
{
	public const string DAILY_REWARD_PREFIX = "dailyReward";

	[SerializeField] private Text _dayText;
	[SerializeField] private RewardsPanelClass _rewardsPanel;
	[SerializeField] private RipplingButtonClass _claimButton;

	private int _day;
	private JSONNode _rewards;

	protected override void Initialise()
	{
		_claimButton.RippleEndEvent = ClaimButtonTriggeredHandler;
		_claimButton.GetComponentInChildren<Text>(true).text = Loc.T("Claim", "IDS_CLAIM");
		_buttonList.Add(_claimButton);
		base.Initialise();
	}

	/// <summary>
	/// Opens the popup for today's reward as soon as the game starts.
	/// </summary>
	public void ShowImmediate()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		_day = gameData.NumberOfDaysWithAtLeastOneLogin;
		_rewards = gameData.GetRewardsData(DAILY_REWARD_PREFIX + Common.ZeroPad(_day, 2));
		if (_rewards == null)
		{
			_rewards = gameData.GetRewardsData(DAILY_REWARD_PREFIX + "Default");
		}

		Show();
		_title.text = Loc.T("Daily Reward", "IDS_DAILY_REWARD");
		_dayText.text = _day.ToString();
		_rewardsPanel.UpdateRewardIcons(_rewards);
	}

	private void ClaimButtonTriggeredHandler()
	{
		if (_rewards != null)
		{
			GameDataClass gameData = GameClass.Obj.GameData;
			gameData.GiveRewardsJson(_rewards);
			gameData.CurrentSession.AddAction("CLAIM_DAILY_REWARD|" + _day);
			_rewards = null;
		}
		StartHide();
	}
}
