using System;
using System.Collections.Generic;
using lib.locale;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the ranking screens: the player and the friends the server returned, ranked by score,
/// with an add-friend row while there is room for more friends.
/// </summary>
public class ScreenRankingBaseClass : ScreenPanelBaseClass
{
	public const int MAX_RANKED_FRIENDS = 20;

	[SerializeField] private Text _heading;
	[SerializeField] protected Text _subHeadingLabel;
	[SerializeField] private ListCollectionBaseClass _listCollection;
	[SerializeField] private ListItemRankingClass _listItemPrefab;

	/// <summary>
	/// The heading label sits in a heading bar that is shown and hidden as a whole.
	/// </summary>
	protected Text _headingLabel
	{
		get
		{
			if (_heading.transform.parent == transform)
			{
				GameObject headingBar = new GameObject("HeadingBar", typeof(RectTransform));
				headingBar.transform.SetParent(transform, false);
				_heading.transform.SetParent(headingBar.transform, false);
			}
			return _heading;
		}
	}

	protected ListCollectionBaseClass ListCollection
	{
		get { return _listCollection; }
	}

	protected override void Initialise()
	{
		base.Initialise();
		_listItemPrefab.gameObject.SetActive(false);
		_listCollection.Initialise();
	}

	/// <summary>
	/// Rows fade out while the screen is covered, so they are shown again when it is uncovered.
	/// </summary>
	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive && inMode == Mode.Uncover)
		{
			_listCollection.ShowList();
		}
	}

	/// <summary>
	/// Rebuilds the list from GameClass.ServerFriendsData, whose entries hold uid, name, dp (the
	/// score) and pic, and the player's own dragon points.
	/// </summary>
	protected virtual void PopulateListWithFriendsDataEventHandler(object sender, EventArgs e)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		List<ListItemDataRankingClass> rankings = new List<ListItemDataRankingClass>();
		foreach (JSONClass friend in GameClass.Obj.ServerFriendsData)
		{
			string label = friend["name"].Value;
			if (string.IsNullOrEmpty(label))
			{
				label = Loc.T("A friend", "IDS_A_FRIEND");
			}
			rankings.Add(new ListItemDataRankingClass(0, friend["uid"].Value, friend["pic"].Value, label, friend["dp"].AsInt, false));
		}
		UserProfileClass player = gameData.PlayerProfile;
		rankings.Add(new ListItemDataRankingClass(0, player.Uid, player.PictureUrl, player.Name, gameData.DragonPoints, true));

		// Highest score first; the player goes above a friend with the same score.
		rankings.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : b.IsPlayer.CompareTo(a.IsPlayer));
		for (int i = 0; i < rankings.Count; i++)
		{
			rankings[i].Id = i + 1;
		}

		_listCollection.RunTimeReset();
		foreach (ListItemDataRankingClass ranking in rankings)
		{
			AddListItem(ranking);
		}
		if (GameClass.Obj.ServerFriendsData.Count < MAX_RANKED_FRIENDS)
		{
			InsertAddFriendListItem();
		}
	}

	protected void InsertAddFriendListItem()
	{
		AddListItem(new ListItemDataRankingClass(0, null, null, Loc.T("Add friends", "IDS_ADD_FRIENDS"), 0, false, true));
	}

	private void AddListItem(ListItemDataRankingClass inData)
	{
		_listCollection.AddItemFromPrefab(_listItemPrefab, inData);
	}

	/// <summary>
	/// GameFriendsClass has already put the new friend in the server friends data, so the list is
	/// rebuilt from it.
	/// </summary>
	protected void FriendAdded(JSONClass inFriendData)
	{
		PopulateListWithFriendsDataEventHandler(this, EventArgs.Empty);
	}
}
