// Stands in for the game's server: achievements, numbered as GameServicesData.achievements lists
// them. 0: hatch a koi, 1: eat 50 prey, 2: own 5 koi, 3: claim a daily quest. Unlocking one credits
// the PondData rewards its "rewards" names.
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Achievements
	{
		private static bool Earned(Player inPlayer, int inIndex)
		{
			switch (inIndex)
			{
				case 0:
					return inPlayer.Hatched >= 1;
				case 1:
					return inPlayer.PreyEaten >= 50;
				case 2:
					return inPlayer.FishList.Count >= 5;
				case 3:
					return inPlayer.QuestsClaimed >= 1;
			}
			return false;
		}

		/// <summary>
		/// Unlocks what the player has earned; the newly unlocked ones as the client's flags text, or
		/// null when there are none.
		/// </summary>
		public static string Check(ServerData inData, Player inPlayer, TickRules inRules)
		{
			JsonArray achievements = inData.GameServicesData["achievements"].AsArray();
			List<bool> unlocked = new List<bool>();
			bool any = false;
			for (int i = 0; i < achievements.Count; i++)
			{
				while (inPlayer.Achievements.Count <= i)
				{
					inPlayer.Achievements.Add(false);
				}
				bool isNew = !inPlayer.Achievements[i] && Earned(inPlayer, i);
				unlocked.Add(isNew);
				if (isNew)
				{
					any = true;
					inPlayer.Achievements[i] = true;
					inRules.Credit(inPlayer, inData.Rewards((string)achievements[i]["rewards"]));
				}
			}
			return any ? Hex(unlocked) : null;
		}

		/// <summary>
		/// Flags as a hex number, flag 0 being its lowest bit.
		/// </summary>
		public static string Hex(List<bool> inFlags)
		{
			StringBuilder hex = new StringBuilder();
			for (int digit = (inFlags.Count + 3) / 4 - 1; digit >= 0; digit--)
			{
				int nibble = 0;
				for (int bit = 0; bit < 4; bit++)
				{
					int index = digit * 4 + bit;
					if (index < inFlags.Count && inFlags[index])
					{
						nibble |= 1 << bit;
					}
				}
				hex.Append("0123456789abcdef"[nibble]);
			}
			return hex.ToString();
		}
	}
}
