using System;
using lib.locale;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup thanking the player for a rewarded video. When the ads manager reports a video watched
/// to the end, the player gets the pearls of the pearls shop's video entry, the day's count of
/// rewarded videos goes up, and the server hears of it with the next communications tick.
/// </summary>
public class PopupVideoAdWatchedClass : PopupBaseClass
{
	[SerializeField] private Text _messageText;
	[SerializeField] private RipplingButtonClass _okButton;

	protected override void Initialise()
	{
		_okButton.RippleEndEvent = StartHide;
		_buttonList.Add(_okButton);
		base.Initialise();
	}

	public void HandleRewardVideoRewarded(object inSender, EventArgs inArgs)
	{
		GameClass game = GameClass.Obj;
		GameDataClass gameData = game.GameData;
		int pearls = VideoRewardPearls();

		game.NumberOfRewardedAdsShownToday++;
		gameData.TodaysRewardedAdViewCount = game.NumberOfRewardedAdsShownToday;
		gameData.PremiumCurrency += pearls;
		FirebaseAnalyticsClass.LogEarnInGameCurrency(GameClass.EVENT_EARN_PEARLS, pearls);
		gameData.CurrentSession.AddAction("VIDEO_REWARD|" + pearls);

		Show();
		_title.text = Loc.T("Congratulations!", "IDS_CONGRATULATIONS_LABEL");
		_messageText.text = Loc.T("You have been rewarded", "IDS_CLAIMED_REWARDS_DESCRIPTION") + " " + pearls + " " + (pearls > 1 ? Loc.T("pearls", "IDS_PEARLS_MANY") : Loc.T("pearl", "IDS_PEARL_ONE")) + ".";
	}

	/// <summary>
	/// The quantity of the video entry among the pearls products of ItemData.
	/// </summary>
	private static int VideoRewardPearls()
	{
		JSONNode categories = GameClass.Obj.GetItemDataPearls();
		for (int i = 0; i < categories.Count; i++)
		{
			JSONNode category = categories[i];
			for (int j = 0; j < category.Count; j++)
			{
				if (category[j]["type"].Value == ListItemDataPremiumClass.INCENTIVISED_ADS)
				{
					return category[j]["quantity"].AsInt;
				}
			}
		}
		return 0;
	}
}
