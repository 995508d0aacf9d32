/*
 * The game's Facebook wrapper, standing in for the Facebook SDK. Connect signs in at once as a
 * stand-in account: its uid is the FACEBOOK_UID setting (when unset, one made from the device id)
 * and it has no picture. GetFriendProfiles answers the friends named by the FACEBOOK_FRIEND_UIDS
 * setting (comma-separated uids). Nothing is fetched from outside this machine.
 */
using System;
using System.Collections.Generic;
using lib.utils;
using UnityEngine;

public class FacebookClass
{
	private const string UID_SETTING = "FACEBOOK_UID";
	private const string FRIEND_UIDS_SETTING = "FACEBOOK_FRIEND_UIDS";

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

	/// <summary>
	/// Signs in at once as the stand-in account.
	/// </summary>
	public void Connect()
	{
		string uid = Environment.GetEnvironmentVariable(UID_SETTING);
		SocialPlatformUid = string.IsNullOrEmpty(uid) ? "fb" + PlatformInterfaceClass.DeviceId : uid;
		MyPictureURL = null;
		Connected = true;
		Connecting = false;
		Debug.Log("Facebook: signed in as " + SocialPlatformUid);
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
	/// Ends with FriendProfilesReceived; the lists hold one profile for each uid of the friends
	/// setting, and none without a connection.
	/// </summary>
	public void GetFriendProfiles()
	{
		FriendsPlatformUids.Clear();
		FriendsSocialDataList.Clear();
		string friendUids = Environment.GetEnvironmentVariable(FRIEND_UIDS_SETTING);
		if (Connected && !string.IsNullOrEmpty(friendUids))
		{
			foreach (string entry in friendUids.Split(','))
			{
				string friendUid = entry.Trim();
				if (friendUid.Length > 0)
				{
					UserProfileClass profile = new UserProfileClass();
					profile.PlatformId = friendUid;
					FriendsPlatformUids.Add(friendUid);
					FriendsSocialDataList.Add(profile);
				}
			}
		}
		if (FriendProfilesReceived != null)
		{
			FriendProfilesReceived(this, EventArgs.Empty);
		}
	}
}
