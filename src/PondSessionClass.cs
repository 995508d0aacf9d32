/*
 * One stretch of play with one fish, as the server hears of it: when it started and ended, the
 * prey eaten and the actions queued during it (SET_USER_FLAGS, CRAFT, HATCH, CLAIMTASK ...).
 * Sessions wait in GameData.SessionQueue until a communications tick sends them as JSON; the
 * server acknowledges each by its SessionId.
 */
using System.Collections.Generic;
using SimpleJSON;
using lib.utils;

public class PondSessionClass
{
	public delegate void PreyEatenHandler(int inPreyId);

	/// <summary>
	/// Raised with the prey id each time the fish eats one.
	/// </summary>
	public static event PreyEatenHandler OnPreyEaten;

	private static int _sessionCount = 0;
	private static int _lastSessionEnd = 0;

	/// <summary>
	/// Common.getTimer at the start; sessions are sent in this order.
	/// </summary>
	public int clientStart;
	public ServerInterfaceClass.DeliveryType deliveryType = ServerInterfaceClass.DeliveryType.Normal;

	private readonly string _sessionId;
	private readonly int _fid;
	private readonly int _serverStartTime;
	private readonly int _lastSessionEndAtStart;
	private int _endTime;
	private bool _completed;
	private readonly List<string> _actions = new List<string>();
	private readonly List<int> _preyEaten = new List<int>();
	private readonly GeneticsClass _fish;

	/// <summary>
	/// inFish is the fish played; null means the current pond fish, if any.
	/// </summary>
	public PondSessionClass(GeneticsClass inFish)
	{
		GameClass game = GameClass.Obj;
		_fish = inFish != null ? inFish : (game != null && game.GameData != null ? game.GameData.CurrentPondFish : null);
		_fid = _fish != null ? _fish.Fid : -1;
		clientStart = Common.getTimer();
		_serverStartTime = game != null ? game.ServerTimeNow : 0;
		_lastSessionEndAtStart = _lastSessionEnd;
		_sessionCount++;
		_sessionId = "s" + _serverStartTime + "_" + clientStart + "_" + _sessionCount;
	}

	public string SessionId
	{
		get { return _sessionId; }
	}

	public int StartTimeInMilliseconds
	{
		get { return clientStart; }
	}

	/// <summary>
	/// Now, for a session still running.
	/// </summary>
	public int EndTimeInMilliseconds
	{
		get { return _completed ? _endTime : Common.getTimer(); }
	}

	/// <summary>
	/// The end time of the session stopped before this one started.
	/// </summary>
	public int LastSessionEnd
	{
		get { return _lastSessionEndAtStart; }
	}

	public bool IsCompleted
	{
		get { return _completed; }
	}

	public void Stop()
	{
		if (!_completed)
		{
			_endTime = Common.getTimer();
			_completed = true;
			_lastSessionEnd = _endTime;
		}
	}

	public void AddAction(string inAction)
	{
		_actions.Add(inAction);
	}

	public bool IsActionAlreadyAdded(string inAction)
	{
		return inAction != null && _actions.Contains(inAction);
	}

	/// <summary>
	/// Records a prey the fish ate and raises OnPreyEaten.
	/// </summary>
	public void AddPreyEaten(int inPreyId)
	{
		_preyEaten.Add(inPreyId);
		if (OnPreyEaten != null)
		{
			OnPreyEaten(inPreyId);
		}
	}

	/// <summary>
	/// [{"id","fid","t" (server time at start),"start","end" (ms),"xp","gems" (the fish's gem progress),
	/// "actions":[...],"prey":[...]}]
	/// </summary>
	public static string toJSON(List<PondSessionClass> inSessions)
	{
		JSONArray sessions = new JSONArray();
		foreach (PondSessionClass session in inSessions)
		{
			JSONClass json = new JSONClass();
			json["id"] = session._sessionId;
			json["fid"] = session._fid.ToString();
			json["t"] = session._serverStartTime.ToString();
			json["start"] = session.StartTimeInMilliseconds.ToString();
			json["end"] = session.EndTimeInMilliseconds.ToString();
			json["xp"] = (session._fish != null ? session._fish.Xp : 0).ToString();
			if (session._fish != null && session._fish.Gems.Ready)
			{
				json["gems"] = session._fish.Gems.ToString();
			}
			JSONArray actions = new JSONArray();
			foreach (string action in session._actions)
			{
				actions.Add(action);
			}
			json["actions"] = actions;
			JSONArray prey = new JSONArray();
			foreach (int preyId in session._preyEaten)
			{
				prey.Add(preyId.ToString());
			}
			json["prey"] = prey;
			sessions.Add(json);
		}
		return sessions.ToString();
	}
}
