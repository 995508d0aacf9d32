// Stands in for the Unity engine: player preferences kept in memory and written by Save to playerprefs.json in the stand-in's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "playerprefs.json";

		private static readonly object _lock = new object();
		private static Dictionary<string, object> _values;
		private static string _loadedFrom;

		/// <summary>
		/// For EngineLoop.Reset: what was not saved is lost, as when a player is stopped; the next call loads from
		/// the folder UNITY_DATA_DIR then names.
		/// </summary>
		internal static void ResetStandIn()
		{
			lock (_lock)
			{
				_values = null;
			}
		}

		/// <summary>
		/// 0 when the key is missing or holds a string.
		/// </summary>
		public static int GetInt(string inKey)
		{
			object stored = Get(inKey);
			return stored is int ? (int)stored : 0;
		}

		/// <summary>
		/// Empty when the key is missing or holds an int.
		/// </summary>
		public static string GetString(string inKey)
		{
			object stored = Get(inKey);
			return stored is string ? (string)stored : string.Empty;
		}

		public static void SetInt(string inKey, int inValue)
		{
			Set(inKey, inValue);
		}

		public static void SetString(string inKey, string inValue)
		{
			Set(inKey, inValue ?? string.Empty);
		}

		public static bool HasKey(string inKey)
		{
			return Get(inKey) != null;
		}

		public static void Save()
		{
			lock (_lock)
			{
				// Nothing read means nothing changed.
				if (_values == null)
					return;
				WriteFile(_loadedFrom);
			}
		}

		private static object Get(string inKey)
		{
			lock (_lock)
			{
				object stored;
				return Values.TryGetValue(inKey, out stored) ? stored : null;
			}
		}

		private static void Set(string inKey, object inValue)
		{
			lock (_lock)
			{
				Values[inKey] = inValue;
			}
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_loadedFrom = Path.Combine(Application.DataFolder, FILE_NAME);
					_values = ReadFile(_loadedFrom);
				}
				return _values;
			}
		}

		/// <summary>
		/// The file is one JSON object: each key maps to {"int": n} or {"string": "..."}.
		/// </summary>
		private static Dictionary<string, object> ReadFile(string inPath)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(inPath))
				return values;

			using (JsonDocument document = JsonDocument.Parse(File.ReadAllBytes(inPath)))
			{
				foreach (JsonProperty entry in document.RootElement.EnumerateObject())
				{
					foreach (JsonProperty typed in entry.Value.EnumerateObject())
					{
						if (typed.Name == "int")
							values[entry.Name] = typed.Value.GetInt32();
						else if (typed.Name == "string")
							values[entry.Name] = typed.Value.GetString();
					}
				}
			}
			return values;
		}

		private static void WriteFile(string inPath)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = true }))
				{
					writer.WriteStartObject();
					foreach (KeyValuePair<string, object> entry in _values)
					{
						writer.WriteStartObject(entry.Key);
						if (entry.Value is int)
							writer.WriteNumber("int", (int)entry.Value);
						else
							writer.WriteString("string", (string)entry.Value);
						writer.WriteEndObject();
					}
					writer.WriteEndObject();
				}

				// Written beside and moved over, so a stop half way leaves the last saved file whole.
				Directory.CreateDirectory(Path.GetDirectoryName(inPath));
				string temporary = inPath + ".tmp";
				File.WriteAllBytes(temporary, buffer.ToArray());
				File.Move(temporary, inPath, true);
			}
		}
	}
}
