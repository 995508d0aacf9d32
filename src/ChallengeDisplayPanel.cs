/*
 * Shows one daily quest parsed from a dash-separated server string, tracks local progress from
 * game events and lets the player claim the reward. UpdateDisplayFromServerData parses the string
 * and reconciles the server's count with any count the client has raised since. It picks a
 * localised header and icon by type code, subscribes to the matching game event while the quest is
 * incomplete, and sets the claim status. Event handlers add one to the count and, on reaching the
 * target, switch to pending claim and raise a static event that "F" quests on other panels count.
 * Claiming queues a server action and grants rewards locally; on disable, a comms tick is
 * triggered if that action is still queued.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using SimpleJSON;
using lib.utils;
using lib.locale;


public class ChallengeDisplayPanel : MonoBehaviour
{
	public const string QUEST_ASSETBUNDLE_NAME = "zkquest";

	private enum ClaimStatus
	{
		INCOMPLETE,
		PENDING_CLAIM,
		CLAIMED
	}

	/// <summary>
	/// Used by UpdateClaimStatus for the progress text: the first colour while INCOMPLETE, the
	/// second once pending or claimed.
	/// </summary>
	private static readonly Color INCOMPLETE_TEXT_COLOR = new Color(0.592f, 0.203f, 0.203f);
	private static readonly Color COMPLETE_TEXT_COLOR = new Color(0.003f, 0.203f, 0.403f);

	// Models
	private int _subtype;
	private int _currentCount;
	private int _requiredCount;
	private ClaimStatus _claimStatus;
	/// <summary>
	/// Server time of the last local increment; compared with a reply's creation time to decide
	/// whether the server count or the client count wins.
	/// </summary>
	private int _lastClientProgressChangeTime;
	/// <summary>
	/// Static, so a claim on any panel makes the next panel that is disabled run the check; it is
	/// reset there.
	/// </summary>
	private static bool _forceCommsTickOnDisable = false;


	// Views
	[SerializeField] private Text _headerText;
	[SerializeField] private Text _progressText;
	[SerializeField] private Text _buttonText;
	[SerializeField] private Image _challengeIcon;
	[SerializeField] private Image _claimedTick;
	[SerializeField] private RewardsPanelClass _reward;
	[SerializeField] private PulsingButtonClass _claimButton;
	string _claimAction;


	/// <summary>
	/// Needs exactly six dash-separated fields: type, subtype, current, required, claimed flag
	/// (only "1" means claimed) and reward key. Example: "H-3-1-5-0-2" gives type H, subtype 3, 1
	/// of 5, unclaimed, reward 2. Any other field count or a non-integer numeric field returns
	/// false, though type, claimed and reward may already be filled.
	/// </summary>
	public static bool ParseChallengeData(string inChallengeString, out string outType, out int outSubtype, out int outCurrent, out int outRequired, out bool outClaimed, out string outReward)
	{
		var parsedOk = false;

		outType = null;
		outSubtype = 0;
		outCurrent = 0;
		outRequired = 0;
		outClaimed = false;
		outReward = null;

		var challengeData = inChallengeString.Split('-');
		var dataSize = challengeData.Length;

		if (dataSize == 6)
		{
			outType = challengeData[0];

			var potentialSubtypeString = challengeData[1];
			var challengeCurrentCountString = challengeData[2];
			var challengeRequiredString = challengeData[3];

			outClaimed = challengeData[4] == "1";
			outReward = challengeData[5];

			if (int.TryParse(potentialSubtypeString, out outSubtype) && int.TryParse(challengeCurrentCountString, out outCurrent) && int.TryParse(challengeRequiredString, out outRequired))
			{
				parsedOk = true;
			}
		}

		return parsedOk;
	}

	public void UpdateDisplayFromServerData(string inChallengeString, int? messageCreationTime)
	{
		// Unclear whether there could be timing issues here, so remove all listeners up front.
		var dataParsedOk = false;
		// Clearing listeners and unsubscribing first keeps repeated calls from stacking handlers;
		// in C#, removing a handler that was never added does nothing.
		_claimButton.onClick.RemoveAllListeners();
		_claimButton.SetPulsing(false);
		PondClass.OnEggHatched -= OnPotentialTaskProgress;
		PondSessionClass.OnPreyEaten -= OnPotentialTaskProgress;
		PopupLevelUnlockClass.OnGemCrafted -= OnPotentialTaskProgress;
		TreasureManagerClass.OnTreasureClaimed -= OnProgressIncremented;
		PopupDragonRealmResults.OnEssenceIncremented -= OnProgressIncremented;
		OnTaskCompletedOnClient -= OnProgressIncremented;

		string challengeType;
		int currentCountFromDataString;
		string rewardString;
		bool claimedAlreadyFromDataString;

		// _subtype and _requiredCount are written directly, even when the panel later turns out
		// not to be displayable.
		dataParsedOk = ParseChallengeData(inChallengeString, out challengeType, out _subtype, out currentCountFromDataString, out _requiredCount, out claimedAlreadyFromDataString, out rewardString);

		if (dataParsedOk)
		{
			// Set again below only once a header is recognised for a quest to show.
			dataParsedOk = false;

			// Client and server are in sync if client hasn't changed the count (e.g. by hatching a fish) since the server
			// time at the message creation time, which we know the message creation time because we are processing a comms tick reply.
			// Otherwise, the client is ahead of the server and so locally-incremented progress is also factored into the display.

			int updatedCount;

			// Three cases: bundle data is taken as is; a reply made after the last local change is
			// trusted; otherwise the higher of the two counts is used.
			if (!messageCreationTime.HasValue) // The message isn't a comms tick reply, it's part of the game bundle.
            {
				updatedCount = currentCountFromDataString;
            }
			else if (messageCreationTime.HasValue && _lastClientProgressChangeTime < messageCreationTime.Value)
			{
				// Note the server count could also be ahead of the client count, but this wouldn't be a problem.
				if (_currentCount > currentCountFromDataString)
				{
					// Only logs the mismatch; the server value still replaces the client's higher
					// count.
					GameClass.HandleError($"Suspected out-of-sync: Client Count = {_currentCount}, and Server Count = {currentCountFromDataString}, from Challenge String = {inChallengeString}", true);
				}

				updatedCount = currentCountFromDataString;
			}
			else
			{
				// Example: the client counted 3 after the reply was created and the server says 2,
				// so 3 is shown.
				updatedCount = Mathf.Max(_currentCount, currentCountFromDataString);
			}

			var displayAsClaimed = claimedAlreadyFromDataString; // Assigned to an explicitly named variable for readability
			var completed = updatedCount >= _requiredCount;


			// A claimed but incomplete quest is skipped, so the panel is hidden.
			if (!displayAsClaimed || completed)
			{
				string headerText = null;
				// Combined with the subtype below, e.g. "ChallengeIcon_H3".
				var iconNamePrefix = "ChallengeIcon_" + challengeType;
				string displayQuantityString = _requiredCount.ToString();

				// H, P and C listen through OnPotentialTaskProgress, which filters by subtype; T,
				// E, M and F count every event; A, G and R subscribe to nothing, so their progress
				// comes only from the server.
				if (challengeType == "H")
				{
					var fishName = FishNamesClass.PatternName(_subtype);
					headerText = Loc.T("Hatch " + _requiredCount + " " + fishName, "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString, fishName });

					if (!completed)
					{
						PondClass.OnEggHatched += OnPotentialTaskProgress;
					}
				}
				else if (challengeType == "P")
				{
					headerText = Loc.T("Eat " + _requiredCount + " of this prey", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString });

					if (!completed)
					{
						PondSessionClass.OnPreyEaten += OnPotentialTaskProgress;
					}
				}
				else if (challengeType == "C")
				{
					string gemColor = null;

					if (_subtype == GemDataClass.COLOUR_WHITE)
					{
						gemColor = Loc.T("White", "IDS_COLOR_WHITE");
					}
					else if (_subtype == GemDataClass.COLOUR_RED)
					{
						gemColor = Loc.T("Red", "IDS_COLOR_RED");
					}
					else if (_subtype == GemDataClass.COLOUR_BLUE)
					{
						gemColor = Loc.T("Blue", "IDS_COLOR_BLUE");
					}
					else if (_subtype == GemDataClass.COLOUR_YELLOW)
					{
						gemColor = Loc.T("Yellow", "IDS_COLOR_YELLOW");
					}
					else if (_subtype == GemDataClass.COLOUR_PURPLE)
					{
						gemColor = Loc.T("Purple", "IDS_COLOR_PURPLE");
					}
					else if (_subtype == GemDataClass.COLOUR_ORANGE)
					{
						gemColor = Loc.T("Orange", "IDS_COLOR_ORANGE");
					}

					// An unrecognised gem subtype leaves headerText null, so the panel is hidden
					// and reported as a format error.
					if (gemColor != null)
					{
						headerText = Loc.T("Craft " + _requiredCount + " " + gemColor + " Gems", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString, gemColor });
					}

					if (!completed)
					{
						PopupLevelUnlockClass.OnGemCrafted += OnPotentialTaskProgress;
					}
				}
				else if (challengeType == "T")
				{
					headerText = Loc.T("Find any " + _requiredCount + " treasures in a flower", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString });

					if (!completed) 
					{
						TreasureManagerClass.OnTreasureClaimed += OnProgressIncremented;
					}
				}
				else if (challengeType == "A")
				{
					headerText = Loc.T("Ascend " + _requiredCount + " Koi", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString });
				}
				else if (challengeType == "E")
				{
					headerText = Loc.T("Collect " + _requiredCount + " Essence", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString });

					if (!completed)
					{
						PopupDragonRealmResults.OnEssenceIncremented += OnProgressIncremented;
					}
				}
				else if (challengeType == "G")
				{
					headerText = Loc.T("Give a Koi to a friend", "IDS_CHALLENGE_HEADER_" + challengeType); // No 'Send something to a friend' action
				}
				else if (challengeType == "R")
				{
					headerText = Loc.T("Accept a Koi from a friend", "IDS_CHALLENGE_HEADER_" + challengeType);
				}
				else if (challengeType == "M")
				{
					headerText = Loc.T("Gather " + _requiredCount + " more Essence to unlock My Pond", "IDS_CHALLENGE_HEADER_" + challengeType, new string[] { displayQuantityString });
					if (!completed)
					{
						PopupDragonRealmResults.OnEssenceIncremented += OnProgressIncremented;
					}
				}
				else if (challengeType == "F")
				{
					headerText = Loc.T("Complete all 3 Daily Quests", "IDS_CHALLENGE_HEADER_" + challengeType);
                    if (!completed)
                    {
						// Listens to the static event raised when any panel's quest completes on
						// the client, so each such completion counts one.
						OnTaskCompletedOnClient += OnProgressIncremented;
                    }
                }

				// An unrecognised type code also leaves headerText null and takes the failure path
				// below.
				if (!string.IsNullOrEmpty(headerText))
				{
					_headerText.text = headerText;

					var iconNameFull = iconNamePrefix + _subtype;
					_challengeIcon.sprite = AssetBundleManager.LoadSprite(QUEST_ASSETBUNDLE_NAME, iconNameFull, false);

					// Rewards are looked up under "challenge" plus the reward field, e.g.
					// "challenge2".
					var rewardsJson = GameClass.Obj.PondData["rewards"]["challenge" + rewardString];
					_reward.UpdateRewardIcons(rewardsJson);

					UpdateCurrentCount(updatedCount, _requiredCount);
					// The listener captures this call's quest string and rewards; the next update
					// removes it.
					_claimButton.onClick.AddListener(() => OnClaimButtonClicked(inChallengeString, rewardsJson));

					ClaimStatus claimStatus;
					if (displayAsClaimed)
					{
						claimStatus = ClaimStatus.CLAIMED;
					}
					else if (completed)
					{
						claimStatus = ClaimStatus.PENDING_CLAIM;
					}
					else
					{
						claimStatus = ClaimStatus.INCOMPLETE;
					}

					UpdateClaimStatus(claimStatus);
					// Success is set here because reaching this point requires a recognised header
					// as well as a successful parse.
					dataParsedOk = true;
				}
			}
		}

		// Hidden whenever parsing failed or no header was produced.
		gameObject.SetActiveIfDifferent(dataParsedOk);

		if (!dataParsedOk)
		{
			GameClass.HandleError("Incorrect format for quest string " + inChallengeString, true);
		}
	}

	private void UpdateClaimStatus(ClaimStatus inClaimStatus)
    {
		_claimStatus = inClaimStatus;
		// A claimed quest shows the tick and hides the button; only a pending claim makes the
		// button clickable.
		_progressText.color = inClaimStatus == ClaimStatus.INCOMPLETE ? INCOMPLETE_TEXT_COLOR : COMPLETE_TEXT_COLOR;
		_claimedTick.gameObject.SetActiveIfDifferent(inClaimStatus == ClaimStatus.CLAIMED);
		_claimButton.gameObject.SetActiveIfDifferent(inClaimStatus != ClaimStatus.CLAIMED);
		_claimButton.interactable = inClaimStatus == ClaimStatus.PENDING_CLAIM;

		if (inClaimStatus != ClaimStatus.CLAIMED)
        {
			// While incomplete, the button image and label are drawn at half opacity.
			var buttonAlpha = inClaimStatus == ClaimStatus.INCOMPLETE ? 0.5f : 1f;
			_claimButton.GetComponent<Image>().SetAlpha(buttonAlpha);
			var buttonTextColour = _buttonText.color;
			buttonTextColour.a = buttonAlpha;
			_buttonText.color = buttonTextColour;
			_buttonText.text = Loc.T("Claim", "IDS_CLAIM");
		}

		// Pulsing only starts while the button is active in the hierarchy; OnEnable restores it
		// when the panel reappears.
		if (inClaimStatus == ClaimStatus.PENDING_CLAIM && _claimButton.gameObject.activeInHierarchy)
		{
			_claimButton.SetPulsing(true);
        }
    }

	/// <summary>
	/// Handler for events that carry a subtype; events for other subtypes are ignored.
	/// </summary>
	private void OnPotentialTaskProgress(int inSubType)
    {
		if (inSubType == _subtype)
        {
			OnProgressIncremented();
        }
    }

	private void OnProgressIncremented()
    {
		OnProgressIncremented(1);
    }

	delegate void OnTaskCompletedOnClientHandler();
	static event OnTaskCompletedOnClientHandler OnTaskCompletedOnClient;
	/// <summary>
	/// Ignored once the target is reached, so later events neither stamp the time nor raise the
	/// completion event again.
	/// </summary>
	private void OnProgressIncremented(int inIncrement)
    {
		if (_currentCount < _requiredCount)
        {
			_lastClientProgressChangeTime = GameClass.Obj.ServerTimeNow;
            UpdateCurrentCount(_currentCount + inIncrement, _requiredCount);

			if (_currentCount >= _requiredCount)
            {
				UpdateClaimStatus(ClaimStatus.PENDING_CLAIM);
				// The event is static, so every panel's "F" subscription receives it.
				OnTaskCompletedOnClient?.Invoke();
			}
        }
    }

	private void UpdateCurrentCount(int inNewCurrentCount, int inRequiredCount)
    {
		// Clamped to the stored target, e.g. 6 with a target of 5 shows "5/5".
		_currentCount = Mathf.Min(inNewCurrentCount, _requiredCount);
		_progressText.text = _currentCount + "/" + _requiredCount;
	}

	private void OnClaimButtonClicked(string inQuestString, JSONNode inRewardsJson)
    {
		// The client assumes the server has claimed it for them
		_claimAction = "CLAIMTASK|" + inQuestString;
		GameClass.Obj.GameData.CurrentSession.AddAction(_claimAction);
		_forceCommsTickOnDisable = true;

		GameClass.Obj.GameData.GiveRewardsJson(inRewardsJson);
		string rewardText = null;
		// If both keys are present, the pearls text replaces the essence text.
		if (inRewardsJson.ContainsKey("essence")) 
		{
			rewardText = (string)inRewardsJson["essence"] + " essence";
		}
		if (inRewardsJson.ContainsKey("pearls")) 
		{
			rewardText = (string)inRewardsJson["pearls"] + " pearls";
		}

		if (rewardText != null)
		{
			AlertManager.ShowAlertOk(Loc.T("You have been rewarded", "IDS_CLAIMED_REWARDS_DESCRIPTION") + " " + rewardText + ".", Loc.T("Daily Quest Reward", "IDS_DAILY_CHALLENGE_REWARD"), AlertClass.Type.ALERT_SUCCESS);
		}
		else
		{
			GameClass.HandleError("Unhandled daily quest reward " + inRewardsJson.ToString(), true);
		}

		UpdateClaimStatus(ClaimStatus.CLAIMED);
	}

	private void OnEnable()
    {
		_claimButton.SetPulsing(_claimStatus == ClaimStatus.PENDING_CLAIM);
    }

	private void OnDisable()
    {
		// Currently only disabled when exiting out to the map, by which time the overlays are faded out)
		if (_forceCommsTickOnDisable)
		{
			_forceCommsTickOnDisable = false;

			// Triggers a comms tick only if the claim action is still waiting in the session.
			if (GameClass.Obj.GameData.CurrentSession.IsActionAlreadyAdded(_claimAction))
			{
				GameClass.Obj.CommunicationsTickHandler();
			}

			_claimAction = null;
		}
    }
}
