// Stands in for the game's server: daily quests. Each day a player gets four: eat two kinds of prey
// (P), hatch a koi of the current fish's pattern (H) and complete the other three (F). Progress
// comes from the sessions the client sends; a claim credits PondData.rewards["challenge" + reward].
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Quests
	{
		private const int SECONDS_PER_DAY = 86400;

		/// <summary>
		/// On a new day the old quests become "oldchal" and new ones are made.
		/// </summary>
		public static void StartDay(ServerData inData, Player inPlayer, int inToday)
		{
			if (inPlayer.QuestDay == inToday)
			{
				return;
			}
			if (inPlayer.Quests.Count > 0)
			{
				inPlayer.OldQuests = ToString(inPlayer.Quests);
			}
			inPlayer.QuestDay = inToday;
			inPlayer.Quests.Clear();

			List<int> prey = inData.PreyIds(1);
			int firstPrey = prey.Count > 0 ? prey[inToday % prey.Count] : 0;
			int secondPrey = prey.Count > 1 ? prey[(inToday + 1) % prey.Count] : firstPrey;
			JsonObject fish = inPlayer.GetFish(inPlayer.CurrentFid);
			int pattern = fish != null ? (int)fish["pattern"] : 0;

			inPlayer.Quests.Add(new Quest { Type = "P", Subtype = firstPrey, Required = 5, Reward = "1" });
			inPlayer.Quests.Add(new Quest { Type = "P", Subtype = secondPrey, Required = 10, Reward = "2" });
			inPlayer.Quests.Add(new Quest { Type = "H", Subtype = pattern, Required = 1, Reward = "1" });
			inPlayer.Quests.Add(new Quest { Type = "F", Subtype = 0, Required = 3, Reward = "3" });
		}

		public static string ToString(List<Quest> inQuests)
		{
			List<string> quests = new List<string>();
			foreach (Quest quest in inQuests)
			{
				quests.Add(quest.ToString());
			}
			return string.Join(",", quests);
		}

		public static int SecondsLeftInDay(int inNow)
		{
			return SECONDS_PER_DAY - inNow % SECONDS_PER_DAY;
		}

		public static void Progress(Player inPlayer, string inType, int inSubtype)
		{
			foreach (Quest quest in inPlayer.Quests)
			{
				if (quest.Type == inType && quest.Subtype == inSubtype && !quest.Completed)
				{
					quest.Current++;
				}
			}
			int completed = 0;
			foreach (Quest quest in inPlayer.Quests)
			{
				if (quest.Type != "F" && quest.Completed)
				{
					completed++;
				}
			}
			foreach (Quest quest in inPlayer.Quests)
			{
				if (quest.Type == "F")
				{
					quest.Current = completed < quest.Required ? completed : quest.Required;
				}
			}
		}

		/// <summary>
		/// inQuestString is the quest as the client showed it; its type, subtype and reward find it.
		/// Returns the rewards of a completed, unclaimed quest, or null.
		/// </summary>
		public static JsonObject Claim(ServerData inData, Player inPlayer, string inQuestString)
		{
			string[] parts = inQuestString.Split('-');
			if (parts.Length != 6)
			{
				return null;
			}
			foreach (Quest quest in inPlayer.Quests)
			{
				if (quest.Type == parts[0] && quest.Subtype.ToString() == parts[1] && quest.Reward == parts[5] && quest.Completed && !quest.Claimed)
				{
					quest.Claimed = true;
					inPlayer.QuestsClaimed++;
					return inData.Rewards("challenge" + quest.Reward);
				}
			}
			return null;
		}
	}
}
