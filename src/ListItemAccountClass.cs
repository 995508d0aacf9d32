/*
 * Row for a restorable account that shows its dragon points, pearls and time since last played,
 * with a Restore button. Pressing the button asks for confirmation and then restores the account
 * by the row's uid. The base Data setter calls RunTimeReset to fill in the texts.
 */
using System;
using lib.locale;
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

public class ListItemAccountClass : ListItemBaseClass
{
	[SerializeField]
	private RipplingButtonClass _listItemButton;

	[SerializeField]
	private Text _lastPlayedText;

	[SerializeField]
	private Text _pearlCountText;

	[SerializeField]
	private Text _dragonPointCountText;

	public override void Initialise()
	{
		base.Initialise();
		// Assigned with = rather than +=, so calling Initialise again still leaves exactly one
		// handler.
		_listItemButton.RippleEndEvent = ListItemTriggeredHandler;
		Text buttonText = _listItemButton.GetComponentInChildren<Text>(true); 
		buttonText.text = Loc.T("Restore", "IDS_RESTORE");
	}

	public override void RunTimeReset()
	{
		base.RunTimeReset();
		if (Data != null)
		{
			ListItemDataAccountClass listItemDataAccount = Data as ListItemDataAccountClass;
			string timeFromDelay = lib.utils.Common.DelayToString(listItemDataAccount.LastPlayedFromNowInSeconds);
			// The delay text appears both in the fallback string and as the argument for the
			// localized key.
			_lastPlayedText.text = Loc.T("Last played " + timeFromDelay + " ago.", "IDS_LAST_PLAYED", timeFromDelay);
			_pearlCountText.text = listItemDataAccount.PremiumCurrency;
			_dragonPointCountText.text = listItemDataAccount.DragonPoints;
		}
	}

	private void ListItemTriggeredHandler()
	{
		string premiumCurrencyString = Loc.T("Pearls", "IDS_PEARLS_LABEL");
		string dragonPointString = Loc.T("Dragon Points", "IDS_DRAGON_POINTS");
		// Builds the confirmation text from the labels already on screen, so it matches what the
		// row shows.
		string messageText = dragonPointString + ": " + _dragonPointCountText.text + "\n" + premiumCurrencyString + ": " + _pearlCountText.text + "\n" + _lastPlayedText.text;
		AlertManager.ShowAlertYesNo(messageText, Loc.T("Restore this game?", "IDS_CONFIRM_GAME_RESTORE"), AlertClass.Type.ALERT_WARNING, RestoreDataHandler); 
	}

	private void RestoreDataHandler()
	{
		string uid = (Data as ListItemDataAccountClass).Uid;
		GameClass.Obj.RestoreAccount(uid);
	}
}
