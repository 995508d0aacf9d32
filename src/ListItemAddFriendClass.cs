/*
 * Friend row used in the add-friends popup and the koi gifting screen. An entry whose Id equals
 * the invite-friends id shows its name in the invite label and hides the name and delete button.
 * Other entries show the name and show delete according to ShowDelete. The action button passes
 * the row's data to the popup if it is active, and to the gifting screen if not.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemAddFriendClass : ListItemFriendBaseClass
{
	[SerializeField]
	protected Text _facebookInviteLabel;

	[SerializeField]
	protected Button _deleteButton;

	public override void Initialise()
	{
		base.Initialise();
		// The delete button only gets the generic click handler here; removing a friend is done in
		// DeleteFriendHandler.
		_deleteButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
	}

	public override void RunTimeReset()
	{
		if (_data != null)
		{
			ListItemDataFriendClass friendData = (ListItemDataFriendClass)Data;
			if (friendData.Id == ListCollectionFriendsClass.INVITE_FRIENDS_ID)
			{
				_facebookInviteLabel.gameObject.SetActive(true);
				_facebookInviteLabel.text = friendData.Name;
				_friendNameLabel.gameObject.SetActive(false);
				_deleteButton.gameObject.SetActive(false);
			}
			else
			{
				_facebookInviteLabel.gameObject.SetActive(false);
				_friendNameLabel.gameObject.SetActive(true);
				_deleteButton.gameObject.SetActive(friendData.ShowDelete);
			}
			UpdateNameAndImage();
			_actionButtonText.text = friendData.ActionLabel;
		}
	}

	/// <summary>
	/// Casts Data without a null check, so data must be set before this is called.
	/// </summary>
	public void UpdateDeleteButtonVisiblity()
	{
		ListItemDataFriendClass friendData = (ListItemDataFriendClass)Data;
		_deleteButton.gameObject.SetActive(friendData.ShowDelete);
	}

	public void DeleteFriendHandler()
	{
		//deleting in a list of suggested friend (not a friend yet) = no change in friend
		if (_data != null)
		{
			var friendData = (ListItemDataFriendClass)_data;
			// Only entries that carry a UserProfile lead to a friend being removed.
			if (friendData.UserProfile != null)
			{
				GameFriendsClass.RemoveFriend(friendData.UserProfile);
			}
		}
	}

	public override void ActionButtonHandler()
	{
		var addFriendPopup = GameController.Obj.GetPopup<PopupAddFriendsClass>();
		if (addFriendPopup.isActiveAndEnabled) {
			addFriendPopup.FriendActionButtonClickedHandler((ListItemDataFriendClass)Data);
		} else { //assume it is the ScreenGiftingKoiClass
			 GameController.Obj.GetScreen<ScreenGiftingKoiClass>().FriendActionButtonClickedHandler((ListItemDataFriendClass)Data);
		}
	}
}
