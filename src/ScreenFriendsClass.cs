/*
 * Shows the player's friends ranking list, which needs a Facebook connection. When the screen is
 * added while connected, it clears the list, subscribes to the server friends-data event and
 * requests that data. Otherwise it shows a connect prompt, and the connected handler makes the
 * same request once the connection succeeds. Removing the screen unsubscribes every handler and
 * clears the static friend-added callback. RemoveFriend takes one entry out and renumbers the
 * ranks after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenFriendsClass : ScreenRankingBaseClass
{
	#region publics & serialized privates
#pragma warning disable 0649
	[SerializeField] private RipplingButtonClass _connectFbButton;
	[SerializeField] private Text _connectFbText;
	[SerializeField] private Text _friendsCounterText;
#pragma warning restore 0649
	#endregion

	#region private methodss
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Friends", "IDS_FRIENDS");
		base.Initialise();
		_connectFbText.text = Loc.T("Please connect to Facebook to view your friends list.", "IDS_RANKING_FACEBOOK_CONNECT");
		_connectFbButton.GetComponentInChildren<Text>().text = Loc.T("Connect With Facebook", "IDS_FACEBOOK_CONNECT");
		// The connected handler is removed before it is added, so repeated taps leave it
		// subscribed once. Taps made while a connection is already in progress are ignored.
		_connectFbButton.RippleEndEvent += () =>
		{
			if (!FacebookClass.Obj.Connecting)
			{
				FacebookClass.Obj.FacebookConnectedHandler -= ConnectedToFacebookHandler;
				FacebookClass.Obj.FacebookConnectedHandler += ConnectedToFacebookHandler;
				FacebookClass.Obj.Connect();
			}
		};
	}

	private void ConnectedToFacebookHandler(object o, EventArgs e)
	{
		// The handler unsubscribes itself so it runs once per connect attempt. If the connection
		// failed, the connect button and text stay visible.
		FacebookClass.Obj.FacebookConnectedHandler -= ConnectedToFacebookHandler;
		if (FacebookClass.Obj.Connected)
		{
			GameClass.Obj.ServerFriendsDataReadyEvent += PopulateListWithFriendsDataEventHandler;
			GameClass.Obj.GetServerFriendsData(15f);
			_connectFbButton.gameObject.SetActive(false);
			_connectFbText.gameObject.SetActive(false);
		}

		_headingLabel.transform.parent.gameObject.SetActive(FacebookClass.Obj.Connected);
		_subHeadingLabel.gameObject.SetActive(FacebookClass.Obj.Connected);
	}
	#endregion



	#region public methodss
	public override void SetActive(bool inActive, Mode inMode)
	{
		bool isFbConnected = FacebookClass.Obj.Connected;

		if (inActive)
		{
			// Only Mode.Add wires up data and events; other active modes go straight to the base
			// class.
			if (inMode == Mode.Add)
			{
				_friendsCounterText.gameObject.SetActive(false);
				if (isFbConnected)
				{
					ListCollection.RunTimeReset();
					GameClass.Obj.ServerFriendsDataReadyEvent += PopulateListWithFriendsDataEventHandler;
					GameClass.Obj.GetServerFriendsData(15f);
				}

				_connectFbButton.gameObject.SetActive(!isFbConnected);
				_connectFbText.gameObject.SetActive(!isFbConnected);
				_headingLabel.transform.parent.gameObject.SetActive(isFbConnected);
				_subHeadingLabel.gameObject.SetActive(isFbConnected);

				// The callback is static and is set to null again on Remove, so only the screen
				// currently added receives it.
				GameFriendsClass.FriendAddedCallback = FriendAdded;
				GameClass.Obj.GameData.EVENT_FRIEND_DATA_REMOVED += RemoveFriend;
			}
		}
		else if (inMode == Mode.Remove)
		{
			GameClass.Obj.ServerFriendsDataReadyEvent -= PopulateListWithFriendsDataEventHandler;
			FacebookClass.Obj.FacebookConnectedHandler -= ConnectedToFacebookHandler;
			GameFriendsClass.FriendAddedCallback = null;
			GameClass.Obj.GameData.EVENT_FRIEND_DATA_REMOVED -= RemoveFriend;
		}

		base.SetActive(inActive, inMode);

		// Fills the list from the friend data already held, after the base class has activated the
		// screen. The server reply later calls the same handler again with fresh data.
		if (inActive && inMode == Mode.Add)
		{
			PopulateListWithFriendsDataEventHandler(null, EventArgs.Empty);
		}
	}

	protected override void PopulateListWithFriendsDataEventHandler(object sender, EventArgs e)
	{
		base.PopulateListWithFriendsDataEventHandler(sender, e);
		UpdateFriendsCounter();
		_friendsCounterText.gameObject.SetActive(true);
	}

	private void UpdateFriendsCounter()
	{
		// With 12 friends the text reads "12/" followed by the value of MAX_RANKED_FRIENDS.
		_friendsCounterText.text = GameClass.Obj.ServerFriendsData.Count + "/" + MAX_RANKED_FRIENDS;
	}

	/// <summary>
	/// Makes one pass over the list and finds the first item whose Uid matches. Every later ranked
	/// item (no add button, Id above zero) gets its Id lowered by one and is refreshed. Removing
	/// rank 3 of 5 turns ranks 4 and 5 into 3 and 4. Items before the match are untouched. If
	/// nothing matches, nothing changes.
	/// </summary>
	protected void RemoveFriend(FriendDataEventArgs e)
	{
		ListItemBaseClass friendToRemove = null;

		for (int i = 0; i < ListCollection.Count; i++)
		{
			ListItemBaseClass currItem = ListCollection.GetItem(i);
			ListItemDataRankingClass data = currItem.Data as ListItemDataRankingClass;

			if (data != null)
			{
				if (friendToRemove == null)
				{
					if (data.Uid == e.UserProfile.Uid)
					{
						friendToRemove = currItem;
					}
				}
				else if (!data.HasAddButton && data.Id > 0)
				{
					data.Id--;
					currItem.RunTimeReset();
				}
			}
		}

		if (friendToRemove != null)
		{
			ListCollection.RemoveItem(friendToRemove);
			Destroy(friendToRemove.gameObject);

			UpdateFriendsCounter();

			// The add-friend entry is inserted again only when exactly 19 friends remain after the
			// removal.
			if (GameClass.Obj.ServerFriendsData.Count == 19)
			{
				InsertAddFriendListItem();
			}
		}
	}
	#endregion
}
