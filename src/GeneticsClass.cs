using System;
using System.Globalization;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One koi as the server knows it: its id, skin pattern, base and spot colours, speed, experience,
/// when it was last played and its gem crafting progress. It is read from the server's fish JSON
/// {"fid","pattern","base","spot","xp","speed","lastUpdate","gems"}, whose text is also the
/// genetics string of eggs, hatched, bought and gifted fish. Colours are counted as the collection
/// masks count them: 4 base colours by NUMBER_SPOT_COLOR spot colours, spots 4 and up being rare.
/// </summary>
public class GeneticsClass
{
	public const int NUMBER_BASE_COLOR = 4;
	public const int NUMBER_SPOT_COLOR = 8;
	private const int DEFAULT_SPEED = 10;

	private static Color[] _baseColours = new Color[] {
		new Color(1f, 1f, 1f), new Color(0.1f, 0.1f, 0.1f), new Color(0.95f, 0.85f, 0.6f), new Color(0.55f, 0.65f, 0.8f),
	};

	private int _fid = -1;
	private int _xp;
	private int _skinPatternIndex;
	private int _colourBaseIndex;
	private int _colourSpotIndex;
	private int _speed = DEFAULT_SPEED;
	private uint _lastUpdate;
	private uint _lastClientUpdate;
	private string _svrGems;
	private GemProgressDataClass _gems;
	private PondSessionClass _session;

	public GeneticsClass()
	{
	}

	public GeneticsClass(JSONClass inFishData)
	{
		InitialiseFromJson(inFishData);
	}

	/// <summary>
	/// Null for an empty or unreadable genetics string.
	/// </summary>
	public static GeneticsClass MakeFromString(string inGenetics)
	{
		if (string.IsNullOrEmpty(inGenetics))
		{
			return null;
		}
		GeneticsClass genetics = new GeneticsClass();
		try
		{
			genetics.InitialiseFromString(inGenetics);
		}
		catch (Exception e)
		{
			GameClass.HandleError("GeneticsClass.MakeFromString: unreadable genetics " + inGenetics + " (" + e.Message + ")", true);
			return null;
		}
		return genetics;
	}

	public void InitialiseFromString(string inGenetics)
	{
		JSONClass fishData = JSON.Parse(inGenetics) as JSONClass;
		if (fishData == null)
		{
			throw new FormatException("not a fish object");
		}
		InitialiseFromJson(fishData);
	}

	/// <summary>
	/// A look-alike of a skin and colours, with no id, as used for previews.
	/// </summary>
	public void InitialiseFromSkin(int inSkinPatternIndex, int inColourBaseIndex, int inColourSpotIndex)
	{
		_skinPatternIndex = inSkinPatternIndex;
		_colourBaseIndex = inColourBaseIndex;
		_colourSpotIndex = inColourSpotIndex;
	}

	private void InitialiseFromJson(JSONClass inFishData)
	{
		_fid = inFishData.ContainsKey("fid") ? inFishData["fid"].AsInt : -1;
		_skinPatternIndex = inFishData["pattern"].AsInt;
		_colourBaseIndex = inFishData["base"].AsInt;
		_colourSpotIndex = inFishData["spot"].AsInt;
		_xp = inFishData["xp"].AsInt;
		_speed = inFishData.ContainsKey("speed") ? inFishData["speed"].AsInt : DEFAULT_SPEED;
		_lastUpdate = (uint)Math.Max(0, inFishData["lastUpdate"].AsInt);
		_lastClientUpdate = _lastUpdate;
		SVR_gems = inFishData.ContainsKey("gems") ? inFishData["gems"].Value : null;
	}

	/// <summary>
	/// The pond colours of the base colour indexes; PondData may give them as "baseColours", a list
	/// of html colours.
	/// </summary>
	public static void LoadGeneticColorData(JSONNode inPondData)
	{
		_baseColours = ReadColours(inPondData["baseColours"].AsArray, _baseColours);
	}

	private static Color[] ReadColours(JSONArray inColours, Color[] inDefault)
	{
		if (inColours == null || inColours.Count == 0)
		{
			return inDefault;
		}
		Color[] colours = new Color[inColours.Count];
		for (int i = 0; i < inColours.Count; i++)
		{
			if (!ColorUtility.TryParseHtmlString(inColours[i].Value, out colours[i]))
			{
				colours[i] = i < inDefault.Length ? inDefault[i] : Color.white;
			}
		}
		return colours;
	}

	public int Fid
	{
		get { return _fid; }
	}

	public int Xp
	{
		get { return _xp; }
		set { _xp = value; }
	}

	public int SkinPatternIndex
	{
		get { return _skinPatternIndex; }
	}

	public int ColourBaseIndex
	{
		get { return _colourBaseIndex; }
	}

	public int ColourSpotIndex
	{
		get { return _colourSpotIndex; }
	}

	public Color BaseColour
	{
		get { return _baseColours[Mathf.Clamp(_colourBaseIndex, 0, _baseColours.Length - 1)]; }
	}

	/// <summary>
	/// Pond units a second the fish swims at.
	/// </summary>
	public int SpeedStat
	{
		get { return _speed; }
	}

	/// <summary>
	/// Server time of the last update the server knows of.
	/// </summary>
	public uint LastUpdate
	{
		get { return _lastUpdate; }
	}

	/// <summary>
	/// Server time this fish was last played on this client.
	/// </summary>
	public uint LastClientUpdate
	{
		get { return _lastClientUpdate; }
	}

	public string DisplayDefaultName
	{
		get { return FishNamesClass.PatternName(_skinPatternIndex); }
	}

	/// <summary>
	/// The gem progress as the server sent it; setting it rebuilds Gems from it.
	/// </summary>
	public string SVR_gems
	{
		get { return _svrGems; }
		set
		{
			_svrGems = value;
			_gems = null;
		}
	}

	/// <summary>
	/// The crafting progress, read from SVR_gems once GemsData is there; a fish without progress
	/// starts level 1 with nothing collected.
	/// </summary>
	public GemProgressDataClass Gems
	{
		get
		{
			if (_gems == null)
			{
				_gems = new GemProgressDataClass(string.IsNullOrEmpty(_svrGems) ? NewGemProgress(1) : _svrGems);
			}
			if (!_gems.Ready && GameClass.Obj != null && GameClass.Obj.GemsData != null)
			{
				_gems.LoadData();
			}
			return _gems;
		}
	}

	public int PortalLevel
	{
		get { return Gems.PortalLevel; }
	}

	/// <summary>
	/// "level-0" then "^0-0" for each item of the level's recipe rows.
	/// </summary>
	private static string NewGemProgress(int inLevel)
	{
		StringBuilder progress = new StringBuilder(inLevel + "-0");
		JSONNode gemsData = GameClass.Obj != null ? GameClass.Obj.GemsData : null;
		JSONArray rows = gemsData != null ? gemsData[inLevel.ToString()].AsArray : null;
		if (rows != null)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				progress.Append("^0-0");
				if (rows[i].ContainsKey("second"))
				{
					progress.Append("^0-0");
				}
			}
		}
		return progress.ToString();
	}

	/// <summary>
	/// The session of play with this fish now running, or the last one.
	/// </summary>
	public PondSessionClass Session
	{
		get { return _session; }
	}

	/// <summary>
	/// Stops any running session and queues a new one for this fish.
	/// </summary>
	public void StartNewSession()
	{
		StopSession();
		_session = new PondSessionClass(this);
		GameClass.Obj.GameData.AddSession(_session);
		_lastClientUpdate = (uint)Math.Max(0, GameClass.Obj.ServerTimeNow);
	}

	public void StopSession()
	{
		if (_session != null)
		{
			_session.Stop();
		}
	}

	/// <summary>
	/// The genetics string: the fish JSON, with the gem progress as it is now.
	/// </summary>
	public override string ToString()
	{
		string gems = _gems != null && _gems.Ready ? _gems.ToString() : _svrGems;
		return string.Format(CultureInfo.InvariantCulture,
			"{{\"fid\":{0},\"pattern\":{1},\"base\":{2},\"spot\":{3},\"xp\":{4},\"speed\":{5},\"lastUpdate\":{6},\"gems\":\"{7}\"}}",
			_fid, _skinPatternIndex, _colourBaseIndex, _colourSpotIndex, _xp, _speed, _lastUpdate, gems ?? string.Empty);
	}
}
