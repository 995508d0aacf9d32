// Stands in for the game's server: its data files. The cdn/ folder holds what the client downloads;
// the cache table (the connect reply's clientVersions) lists each file by name with its path and md5.
// The server reads PondData, GemsData, ItemData and GameServicesData too, so its rules match the
// client's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class ServerData
	{
		/// <summary>
		/// Folders whose files are not in the cache table (the interstitial is fetched by its own
		/// request).
		/// </summary>
		private const string INTERSTITIALS_FOLDER = "interstitials";

		private readonly string _cdnFolder;

		public readonly JsonObject PondData;
		public readonly JsonObject GemsData;
		public readonly JsonObject ItemData;
		public readonly JsonObject GameServicesData;

		public ServerData(string inCdnFolder)
		{
			_cdnFolder = Path.GetFullPath(inCdnFolder);
			PondData = ReadJson("PondData.json");
			GemsData = ReadJson("GemsData.json");
			ItemData = ReadJson("ItemData.json");
			GameServicesData = ReadJson("GameServicesData.json");
		}

		private JsonObject ReadJson(string inName)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(_cdnFolder, inName))).AsObject();
		}

		/// <summary>
		/// Null when the path is not a file inside the cdn folder.
		/// </summary>
		public byte[] ReadCdnFile(string inRelativePath)
		{
			string path = Path.GetFullPath(Path.Combine(_cdnFolder, inRelativePath));
			if (!path.StartsWith(_cdnFolder + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				return null;
			}
			return File.ReadAllBytes(path);
		}

		public string[] InterstitialFileNames()
		{
			string folder = Path.Combine(_cdnFolder, INTERSTITIALS_FOLDER);
			if (!Directory.Exists(folder))
			{
				return new string[0];
			}
			string[] names = Directory.GetFiles(folder, "*.png");
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = Path.GetFileName(names[i]);
			}
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}

		/// <summary>
		/// { file name: { "url": path under cdn/, "hash": md5 } } for every file but the
		/// interstitials, read now so an edited file is served with its new hash.
		/// </summary>
		public JsonObject CacheTable()
		{
			JsonObject table = new JsonObject();
			foreach (string path in Directory.GetFiles(_cdnFolder, "*", SearchOption.AllDirectories))
			{
				string relative = Path.GetRelativePath(_cdnFolder, path).Replace(Path.DirectorySeparatorChar, '/');
				if (relative.StartsWith(INTERSTITIALS_FOLDER + "/"))
				{
					continue;
				}
				JsonObject entry = new JsonObject();
				entry["url"] = relative;
				entry["hash"] = Md5(File.ReadAllBytes(path));
				table[Path.GetFileName(path)] = entry;
			}
			return table;
		}

		private static string Md5(byte[] inBytes)
		{
			return Convert.ToHexString(MD5.HashData(inBytes)).ToLowerInvariant();
		}

		/// <summary>
		/// The rewards object PondData.rewards[inName], or its default as the client picks it
		/// (GameDataClass.GetRewardsData); null when there is none.
		/// </summary>
		public JsonObject Rewards(string inName)
		{
			JsonObject rewards = PondData["rewards"].AsObject();
			if (rewards.ContainsKey(inName))
			{
				return rewards[inName].AsObject();
			}
			string[] prefixes = { "patternRare", "patternCommon", "pattern", "dragonRare", "dragonCommon", "dragon", "dailyReward" };
			foreach (string prefix in prefixes)
			{
				if (inName.StartsWith(prefix) && rewards.ContainsKey(prefix + "Default"))
				{
					return rewards[prefix + "Default"].AsObject();
				}
			}
			return null;
		}

		/// <summary>
		/// The rows of a gem level, or null past the last level.
		/// </summary>
		public JsonArray GemLevel(int inLevel)
		{
			JsonNode level = GemsData[inLevel.ToString()];
			return level == null ? null : level.AsArray();
		}

		/// <summary>
		/// Every product object of the item data lists (pearls, essence, decorations), at any depth.
		/// </summary>
		public IEnumerable<JsonObject> Products()
		{
			foreach (string list in new[] { "pearls", "essence", "decorations" })
			{
				foreach (JsonObject product in Objects(ItemData[list]))
				{
					yield return product;
				}
			}
		}

		private static IEnumerable<JsonObject> Objects(JsonNode inNode)
		{
			if (inNode is JsonArray)
			{
				foreach (JsonNode child in inNode.AsArray())
				{
					foreach (JsonObject obj in Objects(child))
					{
						yield return obj;
					}
				}
			}
			else if (inNode is JsonObject)
			{
				yield return inNode.AsObject();
			}
		}

		/// <summary>
		/// Prey ids of gem level inLevel, as its recipe rows list them.
		/// </summary>
		public List<int> PreyIds(int inLevel)
		{
			List<int> ids = new List<int>();
			JsonArray rows = GemLevel(inLevel);
			if (rows == null)
			{
				return ids;
			}
			foreach (JsonNode row in rows)
			{
				foreach (string slot in new[] { "first", "second" })
				{
					JsonNode item = row[slot];
					if (item != null && (string)item["type"] == "prey")
					{
						foreach (JsonNode id in item["id"].AsArray())
						{
							if (!ids.Contains((int)id))
							{
								ids.Add((int)id);
							}
						}
					}
				}
			}
			return ids;
		}

		public static int Int(JsonNode inNode, int inDefault = 0)
		{
			if (inNode == null)
			{
				return inDefault;
			}
			int value;
			return int.TryParse(inNode.ToString(), out value) ? value : inDefault;
		}
	}
}
