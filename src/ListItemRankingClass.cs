using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of a ranking list: the rank, name and score of a friend or of the player, or, for the
/// add-friend row, a button that opens the add-friends popup.
/// </summary>
public class ListItemRankingClass : ListItemBaseClass
{
	[SerializeField] private Text _rankText;
	[SerializeField] private Text _labelText;
	[SerializeField] private Text _scoreText;
	[SerializeField] private Button _addButton;

	public override void Initialise()
	{
		base.Initialise();
		_addButton.onClick.RemoveListener(AddFriendButtonHandler);
		_addButton.onClick.AddListener(AddFriendButtonHandler);
	}

	public override void RunTimeReset()
	{
		ListItemDataRankingClass data = Data as ListItemDataRankingClass;
		if (data != null)
		{
			_addButton.gameObject.SetActive(data.HasAddButton);
			_rankText.gameObject.SetActive(!data.HasAddButton);
			_scoreText.gameObject.SetActive(!data.HasAddButton);
			_rankText.text = data.Id.ToString();
			_labelText.text = data.Label;
			_scoreText.text = data.Score.ToString();
		}
	}

	private void AddFriendButtonHandler()
	{
		GameController.Obj.GetPopup<PopupAddFriendsClass>().Show();
	}
}
