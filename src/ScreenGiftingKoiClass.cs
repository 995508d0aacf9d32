using lib.locale;
using UnityEngine;

/// <summary>
/// Gifting screen: the koi set with SetContext is sent to the friend whose row's action button is
/// tapped. The koi leaves the player's slots and the server hands it to the friend's inbox.
/// </summary>
public class ScreenGiftingKoiClass : ScreenPanelBaseClass
{
	[SerializeField] private ListCollectionBaseClass _friendsList;
	[SerializeField] private ListItemAddFriendClass _listItemPrefab;

	private GeneticsClass _giftedFish;

	/// <summary>
	/// The koi to give; null clears it.
	/// </summary>
	public void SetContext(GeneticsClass inGiftedFish)
	{
		_giftedFish = inGiftedFish;
	}

	protected override void Initialise()
	{
		base.Initialise();
		_listItemPrefab.gameObject.SetActive(false);
		_friendsList.Initialise();
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			if (inMode == Mode.Add)
			{
				PopulateFriends();
			}
			else
			{
				_friendsList.ShowList();
			}
		}
	}

	private void PopulateFriends()
	{
		_friendsList.RunTimeReset();
		string actionLabel = Loc.T("Send", "IDS_SEND_GIFT");
		foreach (UserProfileClass friend in GameClass.Obj.GameData.FriendsProfiles)
		{
			_friendsList.AddItemFromPrefab(_listItemPrefab, new ListItemDataFriendClass(actionLabel, false, friend.Name, friend.Uid, friend.PictureUrl, friend));
		}
	}

	public void FriendActionButtonClickedHandler(ListItemDataFriendClass inFriendData)
	{
		if (_giftedFish == null)
		{
			return;
		}
		GeneticsClass giftedFish = _giftedFish;
		AlertManager.ShowAlertYesNo(inFriendData.Name, Loc.T("Send", "IDS_SEND_GIFT"), AlertClass.Type.ALERT_INFO, () =>
		{
			SendGift(giftedFish, inFriendData.Id);
		});
	}

	/// <summary>
	/// The gift goes to the server with the next communications tick.
	/// </summary>
	private void SendGift(GeneticsClass inGiftedFish, string inFriendUid)
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		gameData.CurrentSession.AddAction("SEND_GIFT_FISH|" + inGiftedFish.Fid + "|" + inFriendUid);
		gameData.RemoveFishFromSlots(inGiftedFish);
		_giftedFish = null;
		if (isActiveAndEnabled)
		{
			BackButtonTriggeredHandler();
		}
	}
}
