/*
 * The game's only door to its server. Initialise makes the connect request straight through a
 * URLLoader; every other request is a QueuedServerMessageClass in a ServerMessageQueueClass, sent
 * one at a time by FrameUpdate, built from URLVariables (with the player's ids and checkSeq) and
 * answered with URLVariables parsed from the reply body. A message with Guaranteed delivery is
 * sent again until the server answers; a Normal one is dropped after its loader gives up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using lib.utils;

public class ServerInterfaceClass
{
	public enum DeliveryType
	{
		Normal,
		Guaranteed
	}

	public delegate void OutputTextDelegate(string inText, uint inCategory);

	public event QueuedServerMessageClass.ServerResponseEventHandler ServerResponseGetServerFriendsData;
	public event QueuedServerMessageClass.ServerResponseEventHandler ServerResponseUpdateServerFriendsData;

	private const string GAME_SERVER_URL_SETTING = "GAME_SERVER_URL";
	private const string DEFAULT_GAME_SERVER_URL = "http://127.0.0.1:5080/";

	// Endpoints of the game server
	private const string PHP_CONNECT = "Connect.php";
	private const string PHP_GET_GAME_START_DATA = "GetGameStartData.php";
	private const string PHP_RESTORE_GAME = "RestoreGame.php";
	private const string PHP_CHECK_EARLIER_GAME = "CheckEarlierGameData.php";
	private const string PHP_GET_GAMES_MATCHING_SOCIAL_IDS = "GetGamesMatchingSocialIDs.php";
	private const string PHP_GET_SERVER_FRIENDS_DATA = "GetServerFriendsData.php";
	private const string PHP_ADD_FRIEND = "AddFriend.php";
	private const string PHP_REMOVE_FRIEND = "RemoveFriend.php";
	private const string PHP_COMMUNICATIONS_TICK = "CommunicationsTick.php";
	private const string PHP_REPORT_ERROR = "ReportError.php";
	private const string PHP_REGISTER_FEEDS = "RegisterFeeds.php";
	private const string PHP_UPDATE_PERMISSIONS = "UpdatePermissions.php";
	private const string PHP_SAVE_ZEN_POND = "SaveZenPond.php";
	private const string PHP_VALIDATE_RECEIPT = "ValidateReceipt.php";

	private const int CONNECT_ATTEMPTS = 3;
	private const float CONNECT_SECONDS_PER_ATTEMPT = 10f;
	private const int MESSAGE_ATTEMPTS = 2;
	private const float MESSAGE_SECONDS_PER_ATTEMPT = 10f;
	/// <summary>
	/// Pause before a failed Guaranteed message is sent again; ForceFlushNextMessage skips it.
	/// </summary>
	private const float GUARANTEED_RETRY_SECONDS = 5f;

	private readonly HandleErrorDelegate _handleError;
	private readonly OutputTextDelegate _output;
	private readonly ServerMessageQueueClass _messageQueue;
	private readonly Dictionary<QueuedServerMessageClass, DeliveryType> _deliveryTypes = new Dictionary<QueuedServerMessageClass, DeliveryType>();

	private QueuedServerMessageClass _messageInFlight;
	private float _nextSendTime;
	private bool _internetReachableNow = true;
	private int _serverVersion = GameClass.eVersionCode;

	private string _playerUid;
	private string _platformUid;
	private string _platform;

	public ServerInterfaceClass(HandleErrorDelegate inHandleError, OutputTextDelegate inOutput)
	{
		_handleError = inHandleError;
		_output = inOutput;
		_messageQueue = new ServerMessageQueueClass();
		_messageQueue.DebugName = "ServerPhp";
	}

	/// <summary>
	/// Read from the GAME_SERVER_URL setting each time, so it always has a trailing slash.
	/// </summary>
	public static string RootURL
	{
		get
		{
			string url = Environment.GetEnvironmentVariable(GAME_SERVER_URL_SETTING);
			if (string.IsNullOrEmpty(url))
			{
				url = DEFAULT_GAME_SERVER_URL;
			}
			if (!url.EndsWith("/"))
			{
				url += "/";
			}
			return url;
		}
	}

	public static string RootCDN_URL
	{
		get { return RootURL + "cdn/"; }
	}

	/// <summary>
	/// One of GameClass.eVersion*, sent by the server in its connect reply.
	/// </summary>
	public int ServerVersion
	{
		get { return _serverVersion; }
	}

	public bool ServerIsOffline { get; set; }

	/// <summary>
	/// While false, queued messages wait instead of being sent.
	/// </summary>
	public bool InternetReachableNow
	{
		get { return _internetReachableNow; }
		set { _internetReachableNow = value; }
	}

	/// <summary>
	/// The connect request. The callback gets the loader, whose www is null after a failure.
	/// </summary>
	public void Initialise(URLLoader.CallbackDelegate inCallback)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("v", GameController.Version);
		vars.setSingleValue("platform", Application.platform.ToString());

		URLLoader loader = URLLoader.Make(RootURL + PHP_CONNECT, CONNECT_ATTEMPTS, CONNECT_SECONDS_PER_ATTEMPT, vars.wwwForm, true);
		loader.LoadSucceededEvent += delegate
		{
			ReadServerVersion(loader);
			inCallback(loader);
		};
		loader.LoadFailedEvent += delegate
		{
			Output("Connect failed: " + loader.LastError);
			inCallback(loader);
		};
		loader.Load();
	}

	private void ReadServerVersion(URLLoader inLoader)
	{
		try
		{
			JSONNode reply = JSON.Parse(inLoader.www.downloadHandler.text);
			if (reply != null && reply.ContainsKey("serverVersion"))
			{
				_serverVersion = reply["serverVersion"].AsInt;
			}
		}
		catch (Exception)
		{
			// GameClass judges the body itself.
		}
	}

	/// <summary>
	/// The ids sent with every later request.
	/// </summary>
	public void SetPlayerInfo(string inPlayerUid, string inPlatformUid, string inPlatform)
	{
		_playerUid = inPlayerUid;
		_platformUid = inPlatformUid;
		_platform = inPlatform;
	}

	public QueuedServerMessageClass GetGameStartData()
	{
		return QueueRequest(PHP_GET_GAME_START_DATA, "GetGameStartData", new URLVariables(), DeliveryType.Guaranteed);
	}

	public bool DoesServerMessageQueueContainGetGameStartData()
	{
		return _messageQueue.HaveMessageOfType(PHP_GET_GAME_START_DATA);
	}

	/// <summary>
	/// The reply has the start data of the account with inUid, which this device then plays.
	/// </summary>
	public QueuedServerMessageClass RestoreGameOverExistingID(string inUid)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("restoreUid", inUid);
		return QueueRequest(PHP_RESTORE_GAME, "GetGameStartData", vars, DeliveryType.Guaranteed);
	}

	/// <summary>
	/// Asks whether the player's accounts in the earlier game allow claiming decoration inTid.
	/// </summary>
	public QueuedServerMessageClass CheckZenKoiOneData(int inTid)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("tid", inTid.ToString());
		return QueueRequest(PHP_CHECK_EARLIER_GAME, "CheckEarlierGameData", vars, DeliveryType.Normal);
	}

	public QueuedServerMessageClass GetGamesMatchingSocialIDs()
	{
		URLVariables vars = new URLVariables();
		if (FacebookClass.Obj.Connected)
		{
			vars.setSingleValue("fbid", FacebookClass.Obj.SocialPlatformUid);
		}
		if (GameServicesClass.Authenticated)
		{
			vars.setSingleValue("gpgid", GameServicesClass.Id);
		}
		return QueueRequest(PHP_GET_GAMES_MATCHING_SOCIAL_IDS, "GetGamesMatchingSocialIDs", vars, DeliveryType.Normal);
	}

	/// <summary>
	/// Sends the signed-in player's Facebook friends, so the server can find those who play.
	/// </summary>
	public QueuedServerMessageClass GetServerFriendsData()
	{
		URLVariables vars = new URLVariables();
		if (FacebookClass.Obj.Connected)
		{
			vars.setSingleValue("fbids", string.Join(",", FacebookClass.Obj.FriendsPlatformUids));
		}
		QueuedServerMessageClass msg = QueueRequest(PHP_GET_SERVER_FRIENDS_DATA, "GetServerFriendsData", vars, DeliveryType.Normal);
		msg.ServerResponseForQueuedMessage += delegate(object inSender, ServerResponseEventArgs inArgs)
		{
			if (ServerResponseGetServerFriendsData != null)
			{
				ServerResponseGetServerFriendsData(inSender, inArgs);
			}
		};
		return msg;
	}

	public QueuedServerMessageClass AddFriend(string inFriendUid)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("friendUid", inFriendUid);
		return QueueRequest(PHP_ADD_FRIEND, "AddFriend", vars, DeliveryType.Guaranteed);
	}

	public QueuedServerMessageClass RemoveFriend(string inFriendUid)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("friendUid", inFriendUid);
		return QueueRequest(PHP_REMOVE_FRIEND, "RemoveFriend", vars, DeliveryType.Guaranteed);
	}

	/// <summary>
	/// The message is stamped with the server's time now, so a reply can be told apart from client
	/// changes made after it was sent. An unqueueable tick skips the queue and is sent at once.
	/// </summary>
	public QueuedServerMessageClass CommunicationsTick(string inSessionsJson, DeliveryType inDeliveryType, bool inUnqueueable)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("sessions", inSessionsJson);
		QueuedServerMessageClass msg = new QueuedServerMessageClass(vars, PHP_COMMUNICATIONS_TICK, "CommunicationsTick", null, null, false, GameClass.Obj.ServerTimeNow);
		AddPlayerVars(vars);

		if (inUnqueueable)
		{
			Send(msg, inDeliveryType, false);
		}
		else
		{
			Enqueue(msg, inDeliveryType);
		}
		return msg;
	}

	/// <summary>
	/// Sends the waiting message on the next frame, even during a retry pause.
	/// </summary>
	public void ForceFlushNextMessage()
	{
		_nextSendTime = 0;
	}

	/// <summary>
	/// Sent outside the queue, so a report never waits behind the message that failed.
	/// </summary>
	public void ReportErrorRequest(string inPlayerName, string inMessage, string inExtra, bool inSilent)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("name", inPlayerName == null ? string.Empty : inPlayerName);
		vars.setSingleValue("msg", inMessage);
		vars.setSingleValue("extra", inExtra);
		vars.setSingleValue("silent", inSilent ? "1" : "0");
		AddPlayerVars(vars);
		Send(new QueuedServerMessageClass(vars, PHP_REPORT_ERROR, "ReportError"), DeliveryType.Normal, false);
	}

	public void RegisterFeedsIveSent(string inPostId, string inShowFeedStoryId)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("postId", inPostId);
		vars.setSingleValue("storyId", inShowFeedStoryId);
		QueueRequest(PHP_REGISTER_FEEDS, "RegisterFeeds", vars, DeliveryType.Normal);
	}

	public void UpdateUserPermissions(bool inPermissions)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("permissions", inPermissions ? "1" : "0");
		QueueRequest(PHP_UPDATE_PERMISSIONS, "UpdatePermissions", vars, DeliveryType.Normal);
	}

	/// <summary>
	/// Saves the player's own zen pond layout (ZenPondDecorationDataClass server form).
	/// </summary>
	public QueuedServerMessageClass SaveZenPondData(int inVersion, string inZenPondData)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("zenPondVersion", inVersion.ToString());
		vars.setSingleValue("zenPondData", inZenPondData);
		return QueueRequest(PHP_SAVE_ZEN_POND, "SaveZenPond", vars, DeliveryType.Guaranteed);
	}

	/// <summary>
	/// Hands a store receipt to the server, which credits the product; the reply has result,
	/// productId, productType and the new pc and ec balances.
	/// </summary>
	public QueuedServerMessageClass ValidateReceipt(string inProductId, string inProductType, string inReceipt)
	{
		URLVariables vars = new URLVariables();
		vars.setSingleValue("productId", inProductId);
		vars.setSingleValue("productType", inProductType);
		vars.setSingleValue("receipt", inReceipt);
		return QueueRequest(PHP_VALIDATE_RECEIPT, "ValidateReceipt", vars, DeliveryType.Guaranteed);
	}

	public void ResetServerMessageQueue()
	{
		foreach (QueuedServerMessageClass msg in _messageQueue.Messages)
		{
			_deliveryTypes.Remove(msg);
		}
		_messageQueue.ResetMessageQueue();
		_messageInFlight = null;
	}

	/// <summary>
	/// Sends the head of the queue when nothing is in flight, the retry pause is over and the
	/// internet is reachable.
	/// </summary>
	public void FrameUpdate()
	{
		if (_messageInFlight != null || _messageQueue.IsEmpty || !_internetReachableNow || Time.time < _nextSendTime)
		{
			return;
		}

		QueuedServerMessageClass msg = _messageQueue.FirstQueuedMessage;
		DeliveryType deliveryType;
		if (!_deliveryTypes.TryGetValue(msg, out deliveryType))
		{
			deliveryType = DeliveryType.Normal;
		}
		_messageInFlight = msg;
		Send(msg, deliveryType, true);
	}

	private QueuedServerMessageClass QueueRequest(string inPhpName, string inEventName, URLVariables inVars, DeliveryType inDeliveryType)
	{
		AddPlayerVars(inVars);
		QueuedServerMessageClass msg = new QueuedServerMessageClass(inVars, inPhpName, inEventName);
		Enqueue(msg, inDeliveryType);
		return msg;
	}

	private void Enqueue(QueuedServerMessageClass inMsg, DeliveryType inDeliveryType)
	{
		_deliveryTypes[inMsg] = inDeliveryType;
		_messageQueue.QueueMessage(inMsg);
	}

	private void AddPlayerVars(URLVariables inVars)
	{
		inVars.setSingleValue("uid", _playerUid);
		inVars.setSingleValue("puid", _platformUid);
		inVars.setSingleValue("platform", _platform);
		inVars.setSingleValue("v", GameController.Version);
	}

	private void Send(QueuedServerMessageClass inMsg, DeliveryType inDeliveryType, bool inFromQueue)
	{
		string url = (inMsg.RootUrl != null ? inMsg.RootUrl : RootURL) + inMsg.CorePhpName;
		URLLoader loader = URLLoader.Make(url, MESSAGE_ATTEMPTS, MESSAGE_SECONDS_PER_ATTEMPT, inMsg.ScriptVars.wwwForm, false);
		loader.LoadSucceededEvent += delegate
		{
			URLVariables reply = new URLVariables(loader.www.downloadHandler.text);
			if (inFromQueue)
			{
				if (_messageInFlight != inMsg)
				{
					return; // the queue was reset while this was on its way
				}
				_messageInFlight = null;
				_deliveryTypes.Remove(inMsg);
				_messageQueue.RemoveFirstQueuedMessage();
			}
			if (reply.getSingleValue("result") == null && _handleError != null)
			{
				_handleError("[ServerInterfaceClass] " + inMsg.CorePhpName + " reply has no result: " + loader.www.downloadHandler.text, true);
			}
			inMsg.FireServerResponse(reply);
		};
		loader.LoadFailedEvent += delegate
		{
			Output("[ServerInterfaceClass] " + inMsg.CorePhpName + " failed: " + loader.LastError);
			if (!inFromQueue || _messageInFlight != inMsg)
			{
				return;
			}
			_messageInFlight = null;
			if (inDeliveryType == DeliveryType.Guaranteed)
			{
				_nextSendTime = Time.time + GUARANTEED_RETRY_SECONDS;
			}
			else
			{
				_deliveryTypes.Remove(inMsg);
				_messageQueue.RemoveFirstQueuedMessage();
			}
		};
		loader.Load();
	}

	private void Output(string inText)
	{
		if (_output != null)
		{
			_output(inText, (uint)Common.DebugCategories.SERVERCOMMS);
		}
	}
}
