// Stands in for the game's server: fish genetics. A fish is the JSON object the client's
// GeneticsClass reads: {"fid","pattern","base","spot","xp","speed","lastUpdate","gems"}; its genetics
// string (egg parents, hatched, bought and gifted fish) is that object's JSON text. "gems" is the
// client's gem progress form "level-state^index-count..." with one item per recipe slot.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Fish
	{
		/// <summary>
		/// Colours as the client's collection masks count them: 4 base colours by 8 spot colours, spot
		/// 4 and above being rare.
		/// </summary>
		public const int BASE_COLOURS = 4;
		public const int SPOT_COLOURS = 8;
		private const int PARTNER_PATTERNS = 4;

		private static readonly Random _random = new Random();

		public static JsonObject Make(ServerData inData, int inFid, int inPattern, int inBase, int inSpot, int inSpeed, int inNow)
		{
			JsonObject fish = new JsonObject();
			fish["fid"] = inFid;
			fish["pattern"] = inPattern;
			fish["base"] = inBase;
			fish["spot"] = inSpot;
			fish["xp"] = 0;
			fish["speed"] = inSpeed;
			fish["lastUpdate"] = inNow;
			fish["gems"] = NewGemProgress(inData, 1);
			return fish;
		}

		/// <summary>
		/// Level inLevel with nothing collected: "1-0^0-0^0-0..." with one item per recipe slot.
		/// </summary>
		public static string NewGemProgress(ServerData inData, int inLevel)
		{
			StringBuilder gems = new StringBuilder(inLevel + "-0");
			JsonArray rows = inData.GemLevel(inLevel);
			if (rows != null)
			{
				foreach (JsonNode row in rows)
				{
					gems.Append("^0-0");
					if (row["second"] != null)
					{
						gems.Append("^0-0");
					}
				}
			}
			return gems.ToString();
		}

		public static string Genetics(JsonObject inFish)
		{
			return inFish.ToJsonString();
		}

		public static JsonObject FromGenetics(string inGenetics)
		{
			return JsonNode.Parse(inGenetics).AsObject();
		}

		/// <summary>
		/// A partner as the server sends one into the pond.
		/// </summary>
		public static JsonObject RandomPartner(ServerData inData, int inNow)
		{
			lock (_random)
			{
				return Make(inData, 0, _random.Next(PARTNER_PATTERNS), _random.Next(BASE_COLOURS), _random.Next(SPOT_COLOURS), 8 + _random.Next(5), inNow);
			}
		}

		/// <summary>
		/// The fish hatched from an egg: the pattern of one parent, the base colour of one and the
		/// spot colour of one, each chosen at random.
		/// </summary>
		public static JsonObject Offspring(ServerData inData, int inFid, JsonObject inTrigger, JsonObject inPartner, int inNow)
		{
			lock (_random)
			{
				JsonObject pattern = _random.Next(2) == 0 ? inTrigger : inPartner;
				JsonObject baseColour = _random.Next(2) == 0 ? inTrigger : inPartner;
				JsonObject spot = _random.Next(2) == 0 ? inTrigger : inPartner;
				int speed = ((int)inTrigger["speed"] + (int)inPartner["speed"]) / 2;
				return Make(inData, inFid, (int)pattern["pattern"], (int)baseColour["base"], (int)spot["spot"], speed, inNow);
			}
		}

		/// <summary>
		/// Marks the fish's colours in the collection; when that completes the pattern's common or
		/// rare set, the reward name the client gives for it ("patternCommon05"), else null.
		/// </summary>
		public static string RegisterInCollection(uint[] inCollection, JsonObject inFish)
		{
			int pattern = (int)inFish["pattern"];
			bool rare = (int)inFish["spot"] >= 4;
			uint mask = rare ? 0xF0F0F0F0 : 0x0F0F0F0F;
			bool wasComplete = (inCollection[pattern] & mask) == mask;
			inCollection[pattern] |= 1u << ((int)inFish["base"] * SPOT_COLOURS + (int)inFish["spot"]);
			bool nowComplete = (inCollection[pattern] & mask) == mask;
			return !wasComplete && nowComplete ? "pattern" + (rare ? "Rare" : "Common") + pattern.ToString("00") : null;
		}

		/// <summary>
		/// The client's collection form: a JSON array of "pattern~hexmask" for every pattern seen.
		/// </summary>
		public static string CollectionJson(uint[] inCollection)
		{
			JsonArray entries = new JsonArray();
			for (int i = 0; i < inCollection.Length; i++)
			{
				if (inCollection[i] != 0)
				{
					entries.Add(i + "~" + inCollection[i].ToString("x"));
				}
			}
			return entries.ToJsonString();
		}
	}
}
