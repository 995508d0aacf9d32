using SimpleJSON;
using lib.locale;

/// <summary>
/// The names of the koi skin patterns, by pattern index. PondData may list them under
/// "patternNames"; otherwise the koi variety names below are used. Each name is localised with the
/// id IDS_PATTERN_NAME_NN.
/// </summary>
public static class FishNamesClass
{
	private static readonly string[] DEFAULT_PATTERN_NAMES = new string[] {
		"Kohaku", "Sanke", "Showa", "Tancho", "Asagi", "Shusui", "Bekko", "Utsuri",
		"Ogon", "Goshiki", "Kujaku", "Koromo", "Hikari", "Kinginrin", "Doitsu", "Chagoi",
	};

	private static string[] _patternNames = DEFAULT_PATTERN_NAMES;

	public static void Initialize(JSONNode inPondData)
	{
		_patternNames = DEFAULT_PATTERN_NAMES;
		if (inPondData != null && inPondData.ContainsKey("patternNames"))
		{
			JSONArray names = inPondData["patternNames"].AsArray;
			if (names != null && names.Count > 0)
			{
				_patternNames = new string[names.Count];
				for (int i = 0; i < names.Count; i++)
				{
					_patternNames[i] = names[i].Value;
				}
			}
		}
	}

	/// <summary>
	/// A pattern past the list is named by its number, as "Koi 21".
	/// </summary>
	public static string PatternName(int inPatternIndex)
	{
		string english = (inPatternIndex >= 0 && inPatternIndex < _patternNames.Length) ? _patternNames[inPatternIndex] : "Koi " + inPatternIndex;
		return Loc.T(english, "IDS_PATTERN_NAME_" + inPatternIndex.ToString("00"));
	}
}
