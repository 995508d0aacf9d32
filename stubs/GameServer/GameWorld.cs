// Stands in for the game's server: every player's state and the answers to the client's requests
// (the endpoints named in the client's ServerInterfaceClass). Replies are URLVariables text
// (key=value&...), except the connect reply, which is JSON. The caller holds the lock on this object.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class GameWorld
	{
		public const int SERVER_VERSION = 3; // the development server, as the client numbers them
		private const string MIN_CLIENT_VERSION = "1.0.0";
		private const int CACHE_EXPIRY_DAYS = 30;
		/// <summary>
		/// The reserved sender of the game's own gifts, which the client shows as the game's.
		/// </summary>
		public const string GAME_SENDER = "LSG";

		private readonly ServerData _data;
		private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
		/// <summary>
		/// A device uid that restored another account plays that account.
		/// </summary>
		private readonly Dictionary<string, string> _restoredAccounts = new Dictionary<string, string>();
		private readonly TickRules _tickRules;

		public GameWorld(ServerData inData)
		{
			_data = inData;
			_tickRules = new TickRules(inData);
		}

		public static int Now
		{
			get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		/// <summary>
		/// The player an account uid names, or null.
		/// </summary>
		public Player GetPlayer(string inUid)
		{
			Player player;
			return inUid != null && _players.TryGetValue(inUid, out player) ? player : null;
		}

		/// <summary>
		/// The player a device plays: its own account, or the one it restored.
		/// </summary>
		public Player PlayerOfDevice(string inDeviceUid)
		{
			string accountUid;
			if (inDeviceUid != null && _restoredAccounts.TryGetValue(inDeviceUid, out accountUid))
			{
				return GetPlayer(accountUid);
			}
			return GetPlayer(inDeviceUid);
		}

		/// <summary>
		/// Null for a path the server does not know.
		/// </summary>
		public Reply Handle(string inPath, Dictionary<string, string> inFields)
		{
			if (inPath == "Connect.php")
			{
				return Connect();
			}

			string uid = Field(inFields, "uid");
			if (string.IsNullOrEmpty(uid))
			{
				return Vars("result", "error_noUid");
			}
			if (inPath == "GetGameStartData.php")
			{
				return GetGameStartData(uid);
			}
			if (inPath == "RestoreGame.php")
			{
				return RestoreGame(uid, Field(inFields, "restoreUid"));
			}

			Player player = PlayerOfDevice(uid);
			if (player == null)
			{
				return Vars("result", "error_unknownPlayer");
			}
			player.LastPlayed = Now;
			switch (inPath)
			{
				case "CommunicationsTick.php":
					return Text(_tickRules.Tick(this, player, Field(inFields, "sessions")));
				case "CheckEarlierGameData.php":
					return CheckEarlierGameData(player);
				case "GetGamesMatchingSocialIDs.php":
					return GetGamesMatchingSocialIDs(player, Field(inFields, "fbid"), Field(inFields, "gpgid"));
				case "GetServerFriendsData.php":
					AddFacebookFriends(player, Field(inFields, "fbids"));
					return Vars("result", "ok", "friends", FriendsJson(player).ToJsonString());
				case "AddFriend.php":
					return AddFriend(player, Field(inFields, "friendUid"));
				case "RemoveFriend.php":
					player.Friends.Remove(Field(inFields, "friendUid"));
					return Vars("result", "ok");
				case "ReportError.php":
					player.ErrorReports.Add(Field(inFields, "msg"));
					Console.WriteLine("[GameServer] error report from " + player.Uid + " (silent " + Field(inFields, "silent") + "): " + Field(inFields, "msg"));
					return Vars("result", "ok");
				case "RegisterFeeds.php":
					player.Feeds.Add(Field(inFields, "postId") + "|" + Field(inFields, "storyId"));
					return Vars("result", "ok");
				case "UpdatePermissions.php":
					player.Permissions = Field(inFields, "permissions") == "1";
					return Vars("result", "ok");
				case "SaveZenPond.php":
					player.ZenPondVersion = ServerData.Int(JsonValue.Create(Field(inFields, "zenPondVersion")));
					player.ZenPondData = Field(inFields, "zenPondData") ?? string.Empty;
					return Vars("result", "ok");
				case "ValidateReceipt.php":
					return ValidateReceipt(player, Field(inFields, "productId"), Field(inFields, "productType"));
			}
			return null;
		}

		private Reply Connect()
		{
			JsonObject reply = new JsonObject();
			JsonObject minVersion = new JsonObject();
			minVersion["Android"] = MIN_CLIENT_VERSION;
			reply["minClientVersion"] = minVersion;
			reply["clientVersions"] = _data.CacheTable();
			reply["cacheExpiryInDays"] = CACHE_EXPIRY_DAYS.ToString();
			reply["serverVersion"] = SERVER_VERSION;
			return new Reply { ContentType = "application/json", Body = reply.ToJsonString() };
		}

		private Reply GetGameStartData(string inDeviceUid)
		{
			Player player = PlayerOfDevice(inDeviceUid);
			bool newUser = player == null;
			if (newUser)
			{
				player = NewPlayer(inDeviceUid);
			}
			return StartData(player, newUser ? "ok_newUser" : "ok");
		}

		private Reply RestoreGame(string inDeviceUid, string inAccountUid)
		{
			Player account = GetPlayer(inAccountUid);
			if (account == null)
			{
				return Vars("result", "error_unknownAccount");
			}
			if (inAccountUid == inDeviceUid)
			{
				_restoredAccounts.Remove(inDeviceUid);
			}
			else
			{
				_restoredAccounts[inDeviceUid] = inAccountUid;
			}
			return StartData(account, "ok");
		}

		/// <summary>
		/// A new player as PondData.newPlayer describes: pearls, essence, koi slots, one fish and the
		/// game's welcome gifts in the inbox.
		/// </summary>
		public Player NewPlayer(string inUid)
		{
			JsonObject newPlayer = _data.PondData["newPlayer"].AsObject();
			Player player = new Player();
			player.Uid = inUid;
			player.Created = Now;
			player.LastPlayed = Now;
			player.Pearls = ServerData.Int(newPlayer["pearls"]);
			player.Essence = ServerData.Int(newPlayer["essence"]);
			player.FishSlots = ServerData.Int(newPlayer["fishSlots"], 2);

			JsonObject fishData = newPlayer["fish"].AsObject();
			JsonObject fish = Fish.Make(_data, player.NextFid++, ServerData.Int(fishData["pattern"]), ServerData.Int(fishData["base"]), ServerData.Int(fishData["spot"]), ServerData.Int(fishData["speed"], 10), Now);
			player.FishList.Add(fish);
			player.CurrentFid = (int)fish["fid"];
			Fish.RegisterInCollection(player.Collection, fish);

			foreach (JsonNode gift in newPlayer["inbox"].AsArray())
			{
				InboxItem item = new InboxItem();
				item.Id = player.NextInboxId++;
				item.Type = (string)gift["type"];
				item.Value = ServerData.Int(gift["value"]);
				item.SenderUid = GAME_SENDER;
				if (item.Type == "fish")
				{
					item.Genetics = Fish.Genetics(Fish.Make(_data, 0, ServerData.Int(gift["pattern"]), ServerData.Int(gift["base"]), ServerData.Int(gift["spot"]), ServerData.Int(gift["speed"], 10), Now));
				}
				player.Inbox.Add(item);
			}
			_players[inUid] = player;
			return player;
		}

		/// <summary>
		/// Everything GameDataClass.Load reads. A new day counts a login day, offers the day's reward
		/// and starts new daily quests.
		/// </summary>
		private Reply StartData(Player inPlayer, string inResult)
		{
			int now = Now;
			int today = now / 86400;
			if (inPlayer.LastLoginDay != today)
			{
				inPlayer.LastLoginDay = today;
				inPlayer.LoginDays++;
				inPlayer.DailyRewardClaimed = false;
			}
			Quests.StartDay(_data, inPlayer, today);
			string newDailyReward = inPlayer.DailyRewardClaimed ? "0" : "1";

			JsonArray fishList = new JsonArray();
			foreach (JsonObject fish in inPlayer.FishList)
			{
				fishList.Add(fish.DeepClone());
			}
			JsonArray eggs = new JsonArray();
			foreach (JsonObject egg in inPlayer.Eggs)
			{
				eggs.Add(egg.DeepClone());
			}
			JsonArray friendsProfiles = new JsonArray();
			foreach (string friendUid in inPlayer.Friends)
			{
				Player friend = GetPlayer(friendUid);
				JsonObject profile = new JsonObject();
				profile["Uid"] = friendUid;
				profile["PlatformId"] = friend != null && friend.FacebookUid != null ? friend.FacebookUid : string.Empty;
				friendsProfiles.Add(profile);
			}
			StringBuilder decorations = new StringBuilder();
			foreach (KeyValuePair<int, int> deco in inPlayer.DecorationsOwned)
			{
				decorations.Append((decorations.Length > 0 ? "|" : string.Empty) + deco.Key + "*" + deco.Value);
			}

			List<string> vars = new List<string>
			{
				"result", inResult,
				"t", now.ToString(),
				"flags", inPlayer.Flags.ToString(),
				"dp", inPlayer.DragonPoints.ToString(),
				"pc", inPlayer.Pearls.ToString(),
				"ec", inPlayer.Essence.ToString(),
				"aw", inPlayer.Awakens.ToString(),
				"asc", inPlayer.Ascends.ToString(),
				"travc", AdViewsToday(inPlayer, today).ToString(),
				"fishSlots", inPlayer.FishSlots.ToString(),
				"collection", Fish.CollectionJson(inPlayer.Collection),
				"dragons", Fish.CollectionJson(inPlayer.Dragons),
				"eggs", eggs.ToJsonString(),
				"fishList", fishList.ToJsonString(),
				"currentFishID", inPlayer.CurrentFid.ToString(),
				"inboxData", InboxData(inPlayer),
				"FacebookUid", inPlayer.FacebookUid ?? "null",
				"GooglePlayUid", inPlayer.GooglePlayUid ?? "null",
				"friendsProfiles", friendsProfiles.ToJsonString(),
				"achievements", Achievements.Hex(inPlayer.Achievements),
				"lastAskPlayerRateUsTime", "0",
				"created", inPlayer.Created.ToString(),
				"boostA", "0",
				"boostS", "0",
				"login", newDailyReward + "^" + newDailyReward + "^" + inPlayer.LoginDays,
				"decoOwned", decorations.ToString(),
				"zenPondVersion", inPlayer.ZenPondVersion.ToString(),
				"zenPondData", inPlayer.ZenPondData,
				"chal", Quests.ToString(inPlayer.Quests),
				"slitd", Quests.SecondsLeftInDay(now).ToString(),
			};
			if (inPlayer.OldQuests.Length > 0)
			{
				vars.Add("oldchal");
				vars.Add(inPlayer.OldQuests);
				inPlayer.OldQuests = string.Empty;
			}
			inPlayer.InboxChanged = false;
			return Vars(vars.ToArray());
		}

		public static int AdViewsToday(Player inPlayer, int inToday)
		{
			if (inPlayer.AdViewDay != inToday)
			{
				inPlayer.AdViewDay = inToday;
				inPlayer.AdViewsToday = 0;
			}
			return inPlayer.AdViewsToday;
		}

		public static string InboxData(Player inPlayer)
		{
			List<string> items = new List<string>();
			foreach (InboxItem item in inPlayer.Inbox)
			{
				items.Add(item.ToString());
			}
			return string.Join(";", items);
		}

		/// <summary>
		/// No account of the earlier game is linked to this server's players, so with social ids the
		/// answer is that nothing is found, and without them that no account matches.
		/// </summary>
		private Reply CheckEarlierGameData(Player inPlayer)
		{
			bool hasSocialIds = inPlayer.FacebookUid != null || inPlayer.GooglePlayUid != null;
			return Vars("result", hasSocialIds ? "ok_noResult" : "ok_noAccountsMatchingIds");
		}

		/// <summary>
		/// The other accounts with the same social ids, as "uid^dp^pc^secondsSinceLastPlay" joined by
		/// '|'.
		/// </summary>
		private Reply GetGamesMatchingSocialIDs(Player inPlayer, string inFacebookUid, string inGooglePlayUid)
		{
			return Vars("result", "ok", "list", AccountsMatching(inPlayer, inFacebookUid, inGooglePlayUid));
		}

		public string AccountsMatching(Player inPlayer, string inFacebookUid, string inGooglePlayUid)
		{
			List<string> accounts = new List<string>();
			foreach (Player other in _players.Values)
			{
				bool matches = (inFacebookUid != null && other.FacebookUid == inFacebookUid) || (inGooglePlayUid != null && other.GooglePlayUid == inGooglePlayUid);
				if (other != inPlayer && matches)
				{
					accounts.Add(other.Uid + "^" + other.DragonPoints + "^" + other.Pearls + "^" + Math.Max(1, Now - other.LastPlayed));
				}
			}
			return string.Join("|", accounts);
		}

		public JsonObject FriendJson(Player inFriend)
		{
			JsonObject friend = new JsonObject();
			friend["uid"] = inFriend.Uid;
			friend["name"] = inFriend.Name;
			friend["dp"] = inFriend.DragonPoints;
			friend["pic"] = string.Empty;
			return friend;
		}

		private JsonArray FriendsJson(Player inPlayer)
		{
			JsonArray friends = new JsonArray();
			foreach (string friendUid in inPlayer.Friends)
			{
				Player friend = GetPlayer(friendUid);
				if (friend != null)
				{
					friends.Add(FriendJson(friend));
				}
			}
			return friends;
		}

		/// <summary>
		/// The players whose Facebook uid is among inFacebookUids (comma-separated) become friends.
		/// </summary>
		private void AddFacebookFriends(Player inPlayer, string inFacebookUids)
		{
			if (string.IsNullOrEmpty(inFacebookUids))
			{
				return;
			}
			List<string> facebookUids = new List<string>(inFacebookUids.Split(','));
			foreach (Player other in _players.Values)
			{
				if (other != inPlayer && other.FacebookUid != null && facebookUids.Contains(other.FacebookUid))
				{
					AddFriend(inPlayer, other.Uid);
				}
			}
		}

		/// <summary>
		/// Friendship goes both ways.
		/// </summary>
		private Reply AddFriend(Player inPlayer, string inFriendUid)
		{
			Player friend = GetPlayer(inFriendUid);
			if (friend == null || friend == inPlayer)
			{
				return Vars("result", "error_unknownPlayer");
			}
			inPlayer.Friends.Add(friend.Uid);
			friend.Friends.Add(inPlayer.Uid);
			return Vars("result", "ok", "friend", FriendJson(friend).ToJsonString());
		}

		/// <summary>
		/// Credits a purchase the store completed: a pack's quantity of pearls or essence, or a cash
		/// decoration; a product with a userflag sets that flag so it is not sold again. Any purchase
		/// marks the paying player (flag 64).
		/// </summary>
		private Reply ValidateReceipt(Player inPlayer, string inProductId, string inProductType)
		{
			JsonObject product = null;
			foreach (JsonObject candidate in _data.Products())
			{
				if ((string)candidate["id"] == inProductId)
				{
					product = candidate;
					break;
				}
			}
			if (product == null)
			{
				return Vars("result", "error_unknownProduct", "productId", inProductId ?? string.Empty);
			}

			string type = (string)product["type"];
			int quantity = ServerData.Int(product["quantity"]);
			if (type == "inAppPurchase")
			{
				inPlayer.Pearls += quantity;
			}
			else if (type == "iapEssence")
			{
				inPlayer.Essence += quantity;
			}
			else
			{
				int tid = ServerData.Int(product["index"]);
				int owned;
				inPlayer.DecorationsOwned.TryGetValue(tid, out owned);
				inPlayer.DecorationsOwned[tid] = owned + 1;
			}
			inPlayer.Flags |= 64 | ServerData.Int(product["userflag"]);
			return Vars("result", "ok", "productId", inProductId, "productType", inProductType ?? type, "pc", inPlayer.Pearls.ToString(), "ec", inPlayer.Essence.ToString());
		}

		/// <summary>
		/// The interstitial this player is shown: the promotions in turn.
		/// </summary>
		public Interstitial ChooseInterstitial(string inDeviceUid)
		{
			string[] files = _data.InterstitialFileNames();
			if (files.Length == 0)
			{
				return null;
			}
			Player player = PlayerOfDevice(inDeviceUid);
			int index = player != null ? player.InterstitialsServed++ % files.Length : 0;
			return new Interstitial(files[index]);
		}

		private static string Field(Dictionary<string, string> inFields, string inKey)
		{
			string value;
			return inFields.TryGetValue(inKey, out value) ? value : null;
		}

		/// <summary>
		/// URLVariables text from key, value pairs. The client does not decode values, so none may
		/// hold '&amp;'.
		/// </summary>
		public static Reply Vars(params string[] inKeysAndValues)
		{
			StringBuilder body = new StringBuilder();
			for (int i = 0; i + 1 < inKeysAndValues.Length; i += 2)
			{
				if (body.Length > 0)
				{
					body.Append('&');
				}
				body.Append(inKeysAndValues[i]).Append('=').Append((inKeysAndValues[i + 1] ?? string.Empty).Replace("&", "and"));
			}
			return Text(body.ToString());
		}

		private static Reply Text(string inBody)
		{
			return new Reply { Body = inBody };
		}
	}

	/// <summary>
	/// A promotion image and what the client does when it is tapped: the screen stack to open and
	/// the product to point at.
	/// </summary>
	public class Interstitial
	{
		public readonly string FileName;
		public readonly string Stack;
		public readonly string AdType;
		public readonly string Product;

		public Interstitial(string inFileName)
		{
			FileName = inFileName;
			Stack = "ScreenMainMenuClass,ScreenShopGetPearlsClass";
			AdType = "1";
			Product = string.Empty;
		}
	}
}
