using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inbox screen: one row for each item of GameData.Inbox (gifted or purchased koi, rewards), each
/// row with its accept and delete buttons, and the number of items left.
/// </summary>
public class ScreenInboxClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _inboxCountText;
	[SerializeField] private Text _emptyInboxText;
	[SerializeField] private ListCollectionBaseClass _inboxList;
	[SerializeField] private ListItemInboxItemClass _listItemPrefab;

	protected override void Initialise()
	{
		base.Initialise();
		// The row prefab's accept button carries its label as a child, as every button does.
		Transform acceptButton = _listItemPrefab.transform.Find("_acceptButton");
		if (acceptButton.GetComponentInChildren<Text>(true) == null)
		{
			GameObject label = new GameObject("Text", typeof(RectTransform));
			label.transform.SetParent(acceptButton, false);
			label.AddComponent<Text>();
		}
		_listItemPrefab.gameObject.SetActive(false);
		_inboxList.Initialise();
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			if (inMode == Mode.Add)
			{
				UpdateInboxScreen();
			}
			else
			{
				_inboxList.ShowList();
			}
		}
	}

	/// <summary>
	/// Rebuilds the rows from the inbox; an item already claimed and waiting for the server is left
	/// out.
	/// </summary>
	public void UpdateInboxScreen()
	{
		_inboxList.RunTimeReset();
		InboxClass inbox = GameClass.Obj.GameData.Inbox;
		for (int i = 0; i < inbox.length; i++)
		{
			InboxItemClass inboxItem = inbox.ItemAt(i);
			if (inboxItem.PendingResponse)
			{
				continue;
			}
			ListItemInboxItemClass listItem = _inboxList.AddItemFromPrefab(_listItemPrefab, new ListItemDataInboxItemClass(inboxItem));
			listItem.transform.Find("_acceptButton").GetComponent<Button>().onClick.AddListener(listItem.AcceptItemHandler);
			listItem.transform.Find("_deleteButton").GetComponent<Button>().onClick.AddListener(listItem.DeleteItemHandler);
		}
		UpdateInboxCount();
	}

	/// <summary>
	/// Shows how many items the list still holds.
	/// </summary>
	public void UpdateInboxCount()
	{
		_inboxCountText.text = _inboxList.Count.ToString();
		_emptyInboxText.gameObject.SetActive(_inboxList.Count == 0);
	}
}
