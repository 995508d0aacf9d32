using System.Collections.Generic;
using lib.locale;
using UnityEngine;

/// <summary>
/// Popup listing the saved games linked to the player's social accounts, one ListItemAccountClass
/// row each; tapping a row restores that game. The list comes from the server as entries
/// "uid^dragonPoints^pearls^secondsSinceLastPlay" separated by '|'.
/// </summary>
public class PopupRestoreGameClass : PopupBaseClass
{
	public const char ENTRY_SEPARATOR = '|';

	private static List<ListItemDataAccountClass> _accounts = new List<ListItemDataAccountClass>();

	[SerializeField] private ListCollectionBaseClass _accountsList;
	[SerializeField] private ListItemAccountClass _listItemPrefab;
	[SerializeField] private RipplingButtonClass _closeButton;

	/// <summary>
	/// Keeps the games of the server's list; null or empty leaves none.
	/// </summary>
	public static void UpdateDataList(string inGameListString)
	{
		_accounts.Clear();
		if (!string.IsNullOrEmpty(inGameListString))
		{
			foreach (string entry in inGameListString.Split(ENTRY_SEPARATOR))
			{
				ListItemDataAccountClass account = new ListItemDataAccountClass(entry);
				if (!string.IsNullOrEmpty(account.Uid))
				{
					_accounts.Add(account);
				}
			}
		}
	}

	public static bool HasData()
	{
		return _accounts.Count > 0;
	}

	protected override void Initialise()
	{
		_title.text = Loc.T("Restore", "IDS_RESTORE");
		_closeButton.RippleEndEvent = StartHide;
		_buttonList.Add(_closeButton);
		base.Initialise();
		_listItemPrefab.gameObject.SetActive(false);
		_accountsList.Initialise();
	}

	public override void Show()
	{
		base.Show();
		_accountsList.RunTimeReset();
		foreach (ListItemDataAccountClass account in _accounts)
		{
			_accountsList.AddItemFromPrefab(_listItemPrefab, account);
		}
	}
}
