// Replaces the third-party SimpleJSON library (its old API with JSONClass): JSON.Parse, with the parsing handed to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		private static readonly JsonDocumentOptions _options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		/// <summary>
		/// Returns the tree of the given JSON text, or null for empty text; malformed text throws a JsonException.
		/// </summary>
		public static JSONNode Parse(string inJson)
		{
			if (string.IsNullOrWhiteSpace(inJson))
			{
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(inJson, _options))
			{
				return FromElement(document.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement inElement)
		{
			switch (inElement.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty property in inElement.EnumerateObject())
					{
						obj[property.Name] = FromElement(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in inElement.EnumerateArray())
					{
						array.Add(FromElement(item));
					}
					return array;
				case JsonValueKind.String:
					return new JSONData(inElement.GetString());
				case JsonValueKind.Number:
					return new JSONData(inElement.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONData(inElement.GetRawText(), JSONData.Kind.Boolean);
				default:
					return new JSONData("null", JSONData.Kind.Null);
			}
		}
	}
}
