using lib.locale;
using UnityEngine;

/// <summary>
/// Popup for adding friends: the social friends who play the game but are not game friends yet,
/// and a row inviting social friends to the game. A row's action adds that friend.
/// </summary>
public class PopupAddFriendsClass : PopupBaseClass
{
	[SerializeField] private ListCollectionFriendsClass _friendsList;
	[SerializeField] private ListItemAddFriendClass _listItemPrefab;
	[SerializeField] private RipplingButtonClass _closeButton;

	protected override void Initialise()
	{
		_closeButton.RippleEndEvent = StartHide;
		_buttonList.Add(_closeButton);
		base.Initialise();
		_listItemPrefab.gameObject.SetActive(false);
		_friendsList.Initialise();
	}

	public override void Show()
	{
		base.Show();
		_friendsList.RunTimeReset();
		GameDataClass gameData = GameClass.Obj.GameData;
		AddListItem(new ListItemDataFriendClass(Loc.T("Connect With Facebook", "IDS_FACEBOOK_CONNECT"), false, Loc.T("Connect With Facebook", "IDS_FACEBOOK_CONNECT"), ListCollectionFriendsClass.INVITE_FRIENDS_ID, null));
		FacebookClass facebook = FacebookClass.Obj;
		if (facebook != null && facebook.Connected)
		{
			foreach (UserProfileClass profile in facebook.FriendsSocialDataList)
			{
				if (!string.IsNullOrEmpty(profile.Uid) && gameData.GetFriend(profile.Uid) == null)
				{
					AddListItem(new ListItemDataFriendClass("+", false, profile.Name, profile.Uid, profile.PictureUrl));
				}
			}
		}
	}

	private void AddListItem(ListItemDataFriendClass inData)
	{
		_friendsList.AddItemFromPrefab(_listItemPrefab, inData);
	}

	/// <summary>
	/// The invite row connects the social account; another row asks the server to add that player
	/// as a friend.
	/// </summary>
	public void FriendActionButtonClickedHandler(ListItemDataFriendClass inFriendData)
	{
		if (inFriendData.Id == ListCollectionFriendsClass.INVITE_FRIENDS_ID)
		{
			if (!FacebookClass.Obj.Connected && !FacebookClass.Obj.Connecting)
			{
				FacebookClass.Obj.Connect();
			}
		}
		else
		{
			GameFriendsClass.AddFriend(inFriendData.Id);
		}
		StartHide();
	}
}
