using lib.locale;
using lib.utils;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup showing rewards the player has received, such as those of a completed koi collection.
/// What it shows is set as a context before Show.
/// </summary>
public class PopupRewardsClass : PopupBaseClass
{
	public class RewardsContext
	{
		public string Title;
		public string Message;
		public JSONNode Rewards;
	}

	[SerializeField] private Text _messageText;
	[SerializeField] private RewardsPanelClass _rewardsPanel;
	[SerializeField] private RipplingButtonClass _okButton;

	private RewardsContext _context;

	protected override void Initialise()
	{
		_okButton.RippleEndEvent = StartHide;
		_buttonList.Add(_okButton);
		base.Initialise();
	}

	/// <summary>
	/// What the next Show presents; null clears it.
	/// </summary>
	public void SetContext(RewardsContext inContext)
	{
		_context = inContext;
	}

	/// <summary>
	/// The rewards of completing the collection of the koi's pattern, common or rare.
	/// </summary>
	public void CreateAndSetFishCollectionCompleteContext(GeneticsClass inGenetics)
	{
		bool rare = inGenetics.ColourSpotIndex >= 4;
		RewardsContext context = new RewardsContext();
		context.Title = Loc.T("Congratulations!", "IDS_CONGRATULATIONS_LABEL");
		context.Message = FishNamesClass.PatternName(inGenetics.SkinPatternIndex);
		context.Rewards = GameClass.Obj.GameData.GetRewardsData("pattern" + (rare ? "Rare" : "Common") + Common.ZeroPad(inGenetics.SkinPatternIndex, 2));
		SetContext(context);
	}

	public override void Show()
	{
		base.Show();
		if (_context != null)
		{
			_title.text = _context.Title;
			_messageText.text = _context.Message;
			_rewardsPanel.UpdateRewardIcons(_context.Rewards);
		}
	}
}
