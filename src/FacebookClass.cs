/*
 * The game's Facebook wrapper. Facebook sign-in is a service this build cannot reach, so the
 * player is never connected: Connect reports back at once, not connected, and the friend lists
 * stay empty.
 */
using System;
using System.Collections.Generic;
using lib.utils;
using UnityEngine;

public class FacebookClass
{
	/// <summary>
	/// Raised when a connect attempt has ended; Connected tells how.
	/// </summary>
	public event EventHandler FacebookConnectedHandler;
	public event EventHandler FriendProfilesReceived;

	private static FacebookClass _obj;

	public readonly List<string> FriendsPlatformUids = new List<string>();
	public readonly List<UserProfileClass> FriendsSocialDataList = new List<UserProfileClass>();

	public static FacebookClass Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = new FacebookClass();
			}
			return _obj;
		}
	}

	public bool Initialised { get; private set; }
	public bool Connected { get; private set; }
	public bool Connecting { get; private set; }
	public string SocialPlatformUid { get; private set; }
	public string MyPictureURL { get; private set; }

	public void Initialise(HandleErrorDelegate inHandleError)
	{
		Initialised = true;
	}

	public void Connect()
	{
		Debug.Log("Facebook sign-in is not available");
		Connected = false;
		Connecting = false;
		if (FacebookConnectedHandler != null)
		{
			FacebookConnectedHandler(this, EventArgs.Empty);
		}
	}

	public void Disconnect()
	{
		Connected = false;
		SocialPlatformUid = null;
		MyPictureURL = null;
	}

	/// <summary>
	/// Ends with FriendProfilesReceived; without a connection the lists stay empty.
	/// </summary>
	public void GetFriendProfiles()
	{
		if (FriendProfilesReceived != null)
		{
			FriendProfilesReceived(this, EventArgs.Empty);
		}
	}
}
