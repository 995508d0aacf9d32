// Stands in for the game's server: what it keeps of one player, in memory only.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Player
	{
		public string Uid;
		public string Name = string.Empty;
		public int Created;
		public int LastPlayed;

		public int Flags = 3;
		public int DragonPoints;
		public int Pearls;
		public int Essence;
		public int Awakens;
		public int Ascends;
		public int FishSlots;
		public int AdViewsToday;
		public int AdViewDay = -1;

		/// <summary>
		/// Fish as the client's GeneticsClass reads them (see Fish).
		/// </summary>
		public readonly List<JsonObject> FishList = new List<JsonObject>();
		public int NextFid = 1;
		public int CurrentFid;
		public readonly List<JsonObject> Eggs = new List<JsonObject>();
		public int NextEgid = 1;
		public readonly List<InboxItem> Inbox = new List<InboxItem>();
		public int NextInboxId = 1;
		public readonly uint[] Collection = new uint[200];
		public readonly uint[] Dragons = new uint[200];
		public readonly Dictionary<int, int> DecorationsOwned = new Dictionary<int, int>();
		public int ZenPondVersion;
		public string ZenPondData = string.Empty;

		public string FacebookUid;
		public string GooglePlayUid;
		public readonly HashSet<string> Friends = new HashSet<string>();
		public readonly List<bool> Achievements = new List<bool>();

		public int LoginDays;
		public int LastLoginDay = -1;
		public bool DailyRewardClaimed;
		public int QuestDay = -1;
		public readonly List<Quest> Quests = new List<Quest>();
		public string OldQuests = string.Empty;

		public int PreyEaten;
		public int Hatched;
		public int QuestsClaimed;

		/// <summary>
		/// Pond rules: the partner on offer and the play since the last partner, and the treasure on
		/// offer.
		/// </summary>
		public int PartnerFid = -1;
		public JsonObject PartnerGenetics;
		public int PartnerTicksUnanswered;
		public double PlaySinceLastPartner;
		public int TreasureOffered;
		public int NextTreasureId = 1;
		public double PlaySinceLastTreasure;

		public readonly HashSet<string> SessionsProcessed = new HashSet<string>();
		/// <summary>
		/// Replies waiting for the next tick; a tick carries at most one value of each key.
		/// </summary>
		public readonly List<KeyValuePair<string, string>> Outbox = new List<KeyValuePair<string, string>>();
		public bool InboxChanged;

		public readonly List<string> ErrorReports = new List<string>();
		public readonly List<string> Feeds = new List<string>();
		public bool Permissions;
		public int InterstitialsServed;

		public JsonObject GetFish(int inFid)
		{
			return FishList.Find(x => (int)x["fid"] == inFid);
		}

		public void Send(string inKey, string inValue)
		{
			Outbox.Add(new KeyValuePair<string, string>(inKey, inValue));
		}
	}

	/// <summary>
	/// One inbox entry; the client's form is "id~type~value~senderUid~senderFbid~genetics".
	/// </summary>
	public class InboxItem
	{
		public int Id;
		public string Type;
		public int Value;
		public string SenderUid = string.Empty;
		public string SenderFbid = string.Empty;
		public string Genetics = string.Empty;

		public override string ToString()
		{
			return Id + "~" + Type + "~" + Value + "~" + SenderUid + "~" + SenderFbid + "~" + Genetics;
		}
	}

	/// <summary>
	/// A daily quest; the client's form is "type-subtype-current-required-claimed-reward".
	/// </summary>
	public class Quest
	{
		public string Type;
		public int Subtype;
		public int Current;
		public int Required;
		public bool Claimed;
		public string Reward;

		public bool Completed
		{
			get { return Current >= Required; }
		}

		public override string ToString()
		{
			return Type + "-" + Subtype + "-" + Current + "-" + Required + "-" + (Claimed ? "1" : "0") + "-" + Reward;
		}
	}
}
