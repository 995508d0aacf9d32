using SimpleJSON;

/// <summary>
/// Adding and removing game friends on the server. A friend added is announced through
/// FriendAddedCallback with the friend's server data (uid, name, dp, pic), the same form as the
/// entries of GameClass.ServerFriendsData.
/// </summary>
public static class GameFriendsClass
{
	public delegate void FriendAddedHandler(JSONClass inFriendData);

	public static FriendAddedHandler FriendAddedCallback;

	/// <summary>
	/// Asks the server to make the player with inFriendUid a friend; a "friend" reply is added to
	/// the server friends list and announced.
	/// </summary>
	public static void AddFriend(string inFriendUid)
	{
		QueuedServerMessageClass msg = GameClass.Obj.ServerPhp.AddFriend(inFriendUid);
		msg.ServerResponseForQueuedMessage += delegate(object inSender, ServerResponseEventArgs inEvent)
		{
			string friend;
			if (inEvent.data.getSingleValue("result") == "ok" && inEvent.data.tryGetSingleValue("friend", out friend))
			{
				JSONClass friendData = JSON.Parse(friend).AsObject;
				GameClass.Obj.ServerFriendsData.Add(friendData);
				if (FriendAddedCallback != null)
				{
					FriendAddedCallback(friendData);
				}
			}
		};
	}

	public static void RemoveFriend(UserProfileClass inFriend)
	{
		GameClass.Obj.ServerPhp.RemoveFriend(inFriend.Uid);
		GameClass.Obj.GameData.RemoveFriendDataByUid(inFriend.Uid);
	}
}
