// Stands in for the game's server: the communications tick. It applies the sessions the client sends
// ([{"id","fid","t","start","end","xp","gems","actions":[...],"prey":[...]}]; a fish's gem progress is
// the client's, kept as it sends it) and answers with the keys the
// client's GameClass reads. The pond rules:
// - After PARTNER_AFTER_PLAY_SECONDS of play a partner is offered to the fish played
//   (partner=<position>|<fid>), or EggSlotsFull|<fid> while 8 eggs are kept. MATE|<fid> lays an egg
//   (reply MATE=1|<created>|<egid>|<triggerFishData>|<partnerData>); SPURN|<fid> sends the partner
//   away. An offer left without either for two ticks is sent again as PossibleMissingSpurn|<fid>.
// - HATCH|<egid> hatches an egg whose incubation (PondData.eggIncubationSeconds) is over, and
//   HATCH_NOW|<egid>|<pearls> any egg for pearls, when a koi slot is free: reply EGG=<egid>|<genetics>.
// - After TREASURE_AFTER_PLAY_SECONDS of play a treasure is offered (treasure=<id>) until
//   TREASURE|<id> claims it.
// - Prey eaten and hatches progress the daily quests; achievements unlock as Achievements says.
// A tick carries at most one value of each key; further ones wait for the next tick.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class TickRules
	{
		public const double PARTNER_AFTER_PLAY_SECONDS = 60;
		public const double TREASURE_AFTER_PLAY_SECONDS = 120;
		private const int MAX_EGGS = 8;
		private const int MAX_SLOTS = 25;
		private const int UNANSWERED_PARTNER_TICKS = 2;
		private static readonly string[] PARTNER_POSITIONS = { "left", "right", "top", "bottom" };

		private readonly ServerData _data;
		private readonly Random _random = new Random();

		public TickRules(ServerData inData)
		{
			_data = inData;
		}

		/// <summary>
		/// The reply body. A session already applied (a resent tick) is only acknowledged again.
		/// </summary>
		public string Tick(GameWorld inWorld, Player inPlayer, string inSessionsJson)
		{
			int now = GameWorld.Now;
			Quests.StartDay(_data, inPlayer, now / 86400);
			List<string> acknowledged = new List<string>();
			int playedFid = -1;
			bool partnerAnswered = false;

			JsonArray sessions = string.IsNullOrEmpty(inSessionsJson) ? new JsonArray() : JsonNode.Parse(inSessionsJson).AsArray();
			foreach (JsonNode session in sessions)
			{
				string id = (string)session["id"];
				acknowledged.Add(id);
				if (!inPlayer.SessionsProcessed.Add(id))
				{
					continue;
				}

				int fid = ServerData.Int(session["fid"], -1);
				JsonObject fish = inPlayer.GetFish(fid);
				if (fish != null)
				{
					playedFid = fid;
					inPlayer.CurrentFid = fid;
					fish["xp"] = Math.Max((int)fish["xp"], ServerData.Int(session["xp"]));
					if (session["gems"] != null)
					{
						fish["gems"] = (string)session["gems"];
					}
					fish["lastUpdate"] = now;
					double seconds = Math.Max(0, ServerData.Int(session["end"]) - ServerData.Int(session["start"])) / 1000.0;
					inPlayer.PlaySinceLastPartner += seconds;
					inPlayer.PlaySinceLastTreasure += seconds;
				}

				foreach (JsonNode prey in session["prey"] != null ? session["prey"].AsArray() : new JsonArray())
				{
					inPlayer.PreyEaten++;
					Quests.Progress(inPlayer, "P", ServerData.Int(prey));
				}

				foreach (JsonNode action in session["actions"] != null ? session["actions"].AsArray() : new JsonArray())
				{
					string actionText = action.ToString();
					if (actionText.StartsWith("MATE|") || actionText.StartsWith("SPURN|"))
					{
						partnerAnswered = true;
					}
					Apply(inWorld, inPlayer, actionText.Split('|'), now);
				}
			}

			if (playedFid >= 0)
			{
				OfferPartner(inPlayer, playedFid, partnerAnswered, now);
				OfferTreasure(inPlayer);
			}

			string achievements = Achievements.Check(_data, inPlayer, this);
			if (achievements != null)
			{
				inPlayer.Send("achievements", achievements);
			}

			List<string> reply = new List<string>
			{
				"result", "ok",
				"t", now.ToString(),
				"sessions", string.Join("~", acknowledged),
				"flags", inPlayer.Flags.ToString(),
				"chal", Quests.ToString(inPlayer.Quests),
				"slitd", Quests.SecondsLeftInDay(now).ToString(),
			};
			if (inPlayer.InboxChanged)
			{
				inPlayer.InboxChanged = false;
				reply.Add("inboxData");
				reply.Add(GameWorld.InboxData(inPlayer));
			}
			HashSet<string> sent = new HashSet<string>();
			for (int i = 0; i < inPlayer.Outbox.Count; i++)
			{
				KeyValuePair<string, string> item = inPlayer.Outbox[i];
				if (sent.Add(item.Key))
				{
					reply.Add(item.Key);
					reply.Add(item.Value);
					inPlayer.Outbox.RemoveAt(i--);
				}
			}
			if (inPlayer.TreasureOffered > 0 && !sent.Contains("treasure"))
			{
				reply.Add("treasure");
				reply.Add(inPlayer.TreasureOffered.ToString());
			}
			return GameWorld.Vars(reply.ToArray()).Body;
		}

		private void Apply(GameWorld inWorld, Player inPlayer, string[] inAction, int inNow)
		{
			switch (inAction[0])
			{
				case "SET_USER_FLAGS":
					inPlayer.Flags = Arg(inAction, 1);
					break;
				case "CRAFT":
					break; // gem progress is the client's; the server only hears of it
				case "CLAIM_INBOX_ITEM":
					ClaimInboxItem(inPlayer, Arg(inAction, 1), inNow);
					break;
				case "NUKE_INBOX_ITEM":
					inPlayer.InboxChanged |= inPlayer.Inbox.RemoveAll(x => x.Id == Arg(inAction, 1)) > 0;
					break;
				case "MATE":
					Mate(inPlayer, Arg(inAction, 1), inNow);
					break;
				case "SPURN":
					if (inPlayer.PartnerFid == Arg(inAction, 1) || inPlayer.PartnerFid < 0)
					{
						inPlayer.PartnerFid = -1;
						inPlayer.PlaySinceLastPartner = 0;
					}
					break;
				case "HATCH":
					Hatch(inPlayer, Arg(inAction, 1), false, inNow);
					break;
				case "HATCH_NOW":
					if (inPlayer.Pearls >= Arg(inAction, 2) && Hatch(inPlayer, Arg(inAction, 1), true, inNow))
					{
						inPlayer.Pearls -= Arg(inAction, 2);
					}
					break;
				case "NUKE_EGG":
					inPlayer.Eggs.RemoveAll(x => (int)x["egid"] == Arg(inAction, 1));
					break;
				case "SET_FACEBOOK_ID":
					inPlayer.FacebookUid = inAction.Length > 1 ? inAction[1] : null;
					SendMatchingAccounts(inWorld, inPlayer);
					break;
				case "SET_GPG_ID":
					inPlayer.GooglePlayUid = inAction.Length > 1 ? inAction[1] : null;
					SendMatchingAccounts(inWorld, inPlayer);
					break;
				case "CLAIMTASK":
					Credit(inPlayer, Quests.Claim(_data, inPlayer, inAction.Length > 1 ? inAction[1] : string.Empty));
					break;
				case "DCO":
					BuyDecorationWithEssence(inPlayer, Arg(inAction, 1), Arg(inAction, 2));
					break;
				case "BUY_SLOT":
					if (inPlayer.Pearls >= Arg(inAction, 1) && inPlayer.FishSlots < MAX_SLOTS)
					{
						inPlayer.Pearls -= Arg(inAction, 1);
						inPlayer.FishSlots++;
					}
					break;
				case "VIDEO_REWARD":
					VideoReward(inPlayer, Arg(inAction, 1), inNow);
					break;
				case "CLAIM_DAILY_REWARD":
					if (!inPlayer.DailyRewardClaimed)
					{
						inPlayer.DailyRewardClaimed = true;
						Credit(inPlayer, _data.Rewards("dailyReward" + Arg(inAction, 1).ToString("00")));
					}
					break;
				case "SEND_GIFT_FISH":
					SendGiftFish(inWorld, inPlayer, Arg(inAction, 1), inAction.Length > 2 ? inAction[2] : null);
					break;
				case "TREASURE":
					if (inPlayer.TreasureOffered == Arg(inAction, 1))
					{
						inPlayer.TreasureOffered = 0;
						inPlayer.PlaySinceLastTreasure = 0;
					}
					break;
				default:
					Console.WriteLine("[GameServer] unknown session action " + string.Join("|", inAction) + " from " + inPlayer.Uid);
					break;
			}
		}

		private static int Arg(string[] inAction, int inIndex)
		{
			int value;
			return inAction.Length > inIndex && int.TryParse(inAction[inIndex], out value) ? value : -1;
		}

		public void Credit(Player inPlayer, JsonObject inRewards)
		{
			if (inRewards == null)
			{
				return;
			}
			inPlayer.Pearls += ServerData.Int(inRewards["pearls"]);
			inPlayer.Essence += ServerData.Int(inRewards["essence"]);
			inPlayer.DragonPoints += ServerData.Int(inRewards["d_points"]);
			inPlayer.Awakens += ServerData.Int(inRewards["awakens"]);
		}

		/// <summary>
		/// Puts a fish in a koi slot, marks it in the collection (crediting a completed pattern) and
		/// counts it for the quests; false when no slot is free.
		/// </summary>
		private bool AddFish(Player inPlayer, JsonObject inFish)
		{
			if (inPlayer.FishList.Count >= inPlayer.FishSlots)
			{
				return false;
			}
			inFish["fid"] = inPlayer.NextFid++;
			inPlayer.FishList.Add(inFish);
			string completed = Fish.RegisterInCollection(inPlayer.Collection, inFish);
			if (completed != null)
			{
				Credit(inPlayer, _data.Rewards(completed));
			}
			return true;
		}

		private void ClaimInboxItem(Player inPlayer, int inItemId, int inNow)
		{
			InboxItem item = inPlayer.Inbox.Find(x => x.Id == inItemId);
			string result = "failed";
			if (item != null)
			{
				if (item.Type == "fish")
				{
					JsonObject fish = Fish.FromGenetics(item.Genetics);
					fish["lastUpdate"] = inNow;
					if (AddFish(inPlayer, fish))
					{
						result = "fish|SLOTS|" + Fish.Genetics(fish);
					}
				}
				else if (item.Type == "pearls")
				{
					inPlayer.Pearls += item.Value;
					result = "pearls|" + item.Value;
				}
				else if (item.Type == "essence")
				{
					inPlayer.Essence += item.Value;
					result = "essence|" + item.Value;
				}
				if (result != "failed")
				{
					inPlayer.Inbox.Remove(item);
					inPlayer.InboxChanged = true;
				}
			}
			inPlayer.Send("CLAIM_INBOX_ITEM", result);
		}

		private void OfferPartner(Player inPlayer, int inFid, bool inAnswered, int inNow)
		{
			if (inPlayer.PartnerFid >= 0)
			{
				inPlayer.PartnerTicksUnanswered = inAnswered ? 0 : inPlayer.PartnerTicksUnanswered + 1;
				if (inPlayer.PartnerTicksUnanswered >= UNANSWERED_PARTNER_TICKS)
				{
					inPlayer.PartnerTicksUnanswered = 0;
					inPlayer.Send("partner", "PossibleMissingSpurn|" + inPlayer.PartnerFid);
				}
				return;
			}
			if (inAnswered || inPlayer.PlaySinceLastPartner < PARTNER_AFTER_PLAY_SECONDS)
			{
				return;
			}
			if (inPlayer.Eggs.Count >= MAX_EGGS)
			{
				inPlayer.Send("partner", "EggSlotsFull|" + inFid);
				return;
			}
			inPlayer.PartnerFid = inFid;
			inPlayer.PartnerGenetics = Fish.RandomPartner(_data, inNow);
			inPlayer.PartnerTicksUnanswered = 0;
			inPlayer.Send("partner", PARTNER_POSITIONS[_random.Next(PARTNER_POSITIONS.Length)] + "|" + inFid);
		}

		private void OfferTreasure(Player inPlayer)
		{
			if (inPlayer.TreasureOffered == 0 && inPlayer.PlaySinceLastTreasure >= TREASURE_AFTER_PLAY_SECONDS)
			{
				inPlayer.TreasureOffered = inPlayer.NextTreasureId++;
			}
		}

		private void Mate(Player inPlayer, int inFid, int inNow)
		{
			JsonObject fish = inPlayer.GetFish(inFid);
			if (fish == null || inPlayer.PartnerFid != inFid || inPlayer.Eggs.Count >= MAX_EGGS)
			{
				return;
			}
			JsonObject egg = new JsonObject();
			egg["egid"] = inPlayer.NextEgid++;
			egg["triggerFishData"] = Fish.Genetics(fish);
			egg["partnerData"] = Fish.Genetics(inPlayer.PartnerGenetics);
			egg["created"] = inNow;
			inPlayer.Eggs.Add(egg);
			inPlayer.PartnerFid = -1;
			inPlayer.PlaySinceLastPartner = 0;
			inPlayer.Send("MATE", "1|" + inNow + "|" + egg["egid"] + "|" + egg["triggerFishData"] + "|" + egg["partnerData"]);
		}

		/// <summary>
		/// A hatch that cannot happen is answered with empty genetics, which the client reports, and
		/// false.
		/// </summary>
		private bool Hatch(Player inPlayer, int inEgid, bool inHatchNow, int inTime)
		{
			JsonObject egg = inPlayer.Eggs.Find(x => (int)x["egid"] == inEgid);
			bool ready = egg != null && (inHatchNow || (int)egg["created"] + ServerData.Int(_data.PondData["eggIncubationSeconds"]) <= inTime);
			JsonObject child = null;
			if (ready)
			{
				child = Fish.Offspring(_data, 0, Fish.FromGenetics((string)egg["triggerFishData"]), Fish.FromGenetics((string)egg["partnerData"]), inTime);
				if (AddFish(inPlayer, child))
				{
					inPlayer.Eggs.Remove(egg);
					inPlayer.Hatched++;
					Quests.Progress(inPlayer, "H", (int)child["pattern"]);
				}
				else
				{
					child = null;
				}
			}
			inPlayer.Send("EGG", inEgid + "|" + (child != null ? Fish.Genetics(child) : string.Empty));
			return child != null;
		}

		private void BuyDecorationWithEssence(Player inPlayer, int inTid, int inPrice)
		{
			if (inTid < 0 || inPrice < 0 || inPlayer.Essence < inPrice)
			{
				Console.WriteLine("[GameServer] essence decoration " + inTid + " for " + inPrice + " refused for " + inPlayer.Uid);
				return;
			}
			inPlayer.Essence -= inPrice;
			int owned;
			inPlayer.DecorationsOwned.TryGetValue(inTid, out owned);
			inPlayer.DecorationsOwned[inTid] = owned + 1;
		}

		/// <summary>
		/// At most the pearls of the item data's rewarded video entry, and at most the day's limit of
		/// videos.
		/// </summary>
		private void VideoReward(Player inPlayer, int inPearls, int inNow)
		{
			int maxPearls = 0;
			foreach (JsonObject product in _data.Products())
			{
				if ((string)product["type"] == "incentivisedAds")
				{
					maxPearls = ServerData.Int(product["quantity"]);
				}
			}
			int viewsToday = GameWorld.AdViewsToday(inPlayer, inNow / 86400);
			if (viewsToday < ServerData.Int(_data.PondData["maxRewardedAdsPerDay"]))
			{
				inPlayer.AdViewsToday++;
				inPlayer.Pearls += Math.Min(Math.Max(inPearls, 0), maxPearls);
			}
		}

		private void SendGiftFish(GameWorld inWorld, Player inPlayer, int inFid, string inFriendUid)
		{
			JsonObject fish = inPlayer.GetFish(inFid);
			Player friend = inWorld.GetPlayer(inFriendUid);
			if (fish == null || friend == null || inPlayer.FishList.Count <= 1)
			{
				return;
			}
			inPlayer.FishList.Remove(fish);
			InboxItem item = new InboxItem();
			item.Id = friend.NextInboxId++;
			item.Type = "fish";
			item.Value = 1;
			item.SenderUid = inPlayer.Uid;
			item.SenderFbid = inPlayer.FacebookUid ?? string.Empty;
			item.Genetics = Fish.Genetics(fish);
			friend.Inbox.Add(item);
			friend.InboxChanged = true;
		}

		private static void SendMatchingAccounts(GameWorld inWorld, Player inPlayer)
		{
			string accounts = inWorld.AccountsMatching(inPlayer, inPlayer.FacebookUid, inPlayer.GooglePlayUid);
			if (accounts.Length > 0)
			{
				inPlayer.Send("SOCIAL_ID_UPDATE", accounts);
			}
		}
	}
}
