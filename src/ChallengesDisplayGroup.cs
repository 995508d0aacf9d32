/*
 * Holds the four quest panels and the daily countdown; its static methods reach the single
 * instance registered by Init. UpdateDisplayFromServerData splits a comma-separated list of
 * exactly four quest strings across the panels and stores the server's seconds left together with
 * the server time it arrived. Update then counts that value down. ReportOldChallengeProgress
 * parses a previous day's four quests only to log analytics. Malformed input reports an error, and
 * for updates it also hides the group.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using lib.utils;
using lib.locale;


public class ChallengesDisplayGroup : MonoBehaviour
{
	[SerializeField] private Text _timeRemainingText;
	[SerializeField] private ChallengeDisplayPanel[] _challengeDisplays;

	/// <summary>
	/// Set by Init; static calls made before then report an error instead of updating anything.
	/// </summary>
	private static ChallengesDisplayGroup _obj = null;
	private static int _serverLastReceivedSecondsLeftInTheDay;
	private static int _serverLastReceivedUpdateTime;
	private static int _clientLastDisplayedSecondsLeftInTheDay;


	public void Init()
	{
		_obj = this;
	}

	private void Update()
	{
		// The text is rebuilt only when the whole-second value changes.
		var prevDisplayedSecondsLeft = _clientLastDisplayedSecondsLeftInTheDay;
		var timeSinceLastServerUpdate = GameClass.Obj.ServerTimeNow - _serverLastReceivedUpdateTime;
		// Example: the server said 3600 at server time 1000, so at 1030 this shows 3570; it stops
		// at 0.
		_clientLastDisplayedSecondsLeftInTheDay = Mathf.Max(0, _serverLastReceivedSecondsLeftInTheDay - timeSinceLastServerUpdate);

		if (_clientLastDisplayedSecondsLeftInTheDay != prevDisplayedSecondsLeft)
        {
			if (_clientLastDisplayedSecondsLeftInTheDay > 0)
			{
				var timeText = Common.DelayToFullString(_clientLastDisplayedSecondsLeftInTheDay);
				_timeRemainingText.text = Loc.T(timeText + " left", "IDS_TIME_REMAINING_NORMAL", new string[] { timeText });
			}
			else
			{
                // Once the countdown reaches zero, the text asks for a restart instead of showing
                // time.
                _timeRemainingText.text = Loc.T("Restart Zen Koi 2 for new challenges.", "IDS_NEW_CHALLENGES", new string[]{"Zen Koi 2"});
			}
		}
	}

	public static void ReportOldChallengeProgress(string inOldChallenges)
	{
		string errorString = null;

		if (_obj != null)
		{
			if (!string.IsNullOrEmpty(inOldChallenges))
			{
				var challengesArray = inOldChallenges.Split(',');

				// Anything other than exactly four comma-separated entries is treated as an error.
				if (challengesArray.Length == 4)
				{
					var completedChallengeCount = 0;
					var completedAndClaimedCount = 0;

					for (var index = 0; index < 4; index++)
					{
						string challengeType;
						int subtype, currentCount, requiredCount;
						bool alreadyClaimed;
						string reward;

						var challengeParsedOkay = ChallengeDisplayPanel.ParseChallengeData(challengesArray[index], out challengeType, out subtype, out currentCount, out requiredCount, out alreadyClaimed, out reward);

						if (challengeParsedOkay)
						{
							var completed = currentCount >= requiredCount;
							// Logs one event per quest named by type and subtype, e.g. "H3", with
							// "1" if its count reached the target.
							FirebaseAnalyticsClass.LogCustomEvent("DailyQuest", challengeType + subtype, completed ? "1" : "0");

							if (completed)
							{
								completedChallengeCount++;
							}
							if (alreadyClaimed)
							{
								completedAndClaimedCount++;
							}
						}
						else
						{
							errorString = "Failed to parse old challenge data " + challengesArray[index];
							// The first unparsable quest stops the loop, and the summary event
							// below is skipped.
							break;
						}
					}

					if (errorString == null && completedChallengeCount > 0)
					{
						// Logs "1" when the number of claimed quests equals the number of
						// completed ones.
						FirebaseAnalyticsClass.LogCustomEvent("DailyQuest", "claimed_all_completed", completedAndClaimedCount == completedChallengeCount ? "1" : "0");
					}
				}
				else
				{
					errorString = "Old challenge data " + inOldChallenges + " did not split into exactly 4 challenge strings.";
				}
			}
			else
			{
				errorString = "No old daily challenges data string received.";
			}
		}
		else
		{
			errorString = "Trying to report old challenge data before ChallengeDisplayGroup._obj has been set.";
		}

		if (errorString != null)
		{
			GameClass.HandleError(errorString, true);
		}
    }


	public static void UpdateDisplayFromServerData(string inChallenges, string inSecondsLeftInTheDayString, int? messageCreationTime = null)
	{
		string errorString = null;

		if (_obj != null)
		{
			if (!string.IsNullOrEmpty(inChallenges))
			{
				var challengesArray = inChallenges.Split(',');

				if (challengesArray.Length == 4)
				{
					for (var index = 0; index < 4; index++)
					{
						// Panels are updated before seconds-left is parsed, so they change even if
						// that parse fails, though the group is then hidden.
						_obj._challengeDisplays[index].UpdateDisplayFromServerData(challengesArray[index], messageCreationTime);
					}

					int updatedSecondsLeftInDay;
					var succeeded = int.TryParse(inSecondsLeftInTheDayString, out updatedSecondsLeftInDay);

					if (succeeded)
					{
						_serverLastReceivedSecondsLeftInTheDay = updatedSecondsLeftInDay;
						_serverLastReceivedUpdateTime = GameClass.Obj.ServerTimeNow;
					}
					else
					{
						errorString = "Failed to parse slid: " + inSecondsLeftInTheDayString;
					}
				}
				else
				{
					errorString = inChallenges + " did not split into exactly 4 challenge strings.";
				}
			}
			else
			{
				errorString = "No daily challenges string received.";
			}
		}
		else
		{
			errorString = "Trying to update QuestDisplayGroup before _obj has been set.";
		}

		var parsedOk = errorString == null;
		if (_obj != null)
		{
			// Any error hides the whole group.
			_obj.gameObject.SetActiveIfDifferent(parsedOk);
		}

		if (!parsedOk)
		{
			GameClass.HandleError(errorString, true);
		}
	}

}
