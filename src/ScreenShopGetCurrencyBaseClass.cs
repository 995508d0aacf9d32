using System;
using UnityEngine;

/// <summary>
/// Base of the premium currency shop screens. The screen holds one premium shop list, fills it
/// when shown, and goes back when the list gives up waiting for the store.
/// </summary>
public abstract class ScreenShopGetCurrencyBaseClass : ScreenPanelBaseClass
{
	private ListControlPremiumShopBaseClass _listControl;

	protected abstract string GetLocalisedHeader();

	/// <summary>
	/// The list and row types of this currency; the essence shop is the default.
	/// </summary>
	protected virtual Type ListControlType
	{
		get { return typeof(ListControlGetEssencesClass); }
	}

	protected virtual Type ListItemType
	{
		get { return typeof(ListItemEssenceClass); }
	}

	protected override void Initialise()
	{
		_headerTitle = GetLocalisedHeader();
		base.Initialise();

		_listControl = GetComponentInChildren<ListControlPremiumShopBaseClass>(true);
		if (_listControl == null)
		{
			_listControl = MakeListControl();
		}
		_listControl.Initialise();
		_listControl.ExitStore += ExitStoreHandler;
	}

	/// <summary>
	/// Builds the list as the shop prefab holds it: the list object, and its row prefab carrying
	/// the currency's row and the rippling button the row's tap goes through.
	/// </summary>
	private ListControlPremiumShopBaseClass MakeListControl()
	{
		GameObject listObject = new GameObject("List", typeof(RectTransform));
		listObject.transform.SetParent(transform, false);
		ListControlPremiumShopBaseClass listControl = (ListControlPremiumShopBaseClass)listObject.AddComponent(ListControlType);

		Transform rowPrefab = listObject.transform.Find("_listItemPrefab");
		rowPrefab.gameObject.SetActive(false);
		rowPrefab.gameObject.AddComponent<RipplingButtonClass>();
		rowPrefab.gameObject.AddComponent(ListItemType);
		return listControl;
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		// Rows fade out while the screen is covered, so they are shown again whenever it shows.
		if (inActive)
		{
			_listControl.ShowList();
		}
	}

	private void ExitStoreHandler(object inSender, EventArgs inArgs)
	{
		if (isActiveAndEnabled)
		{
			BackButtonTriggeredHandler();
		}
	}
}
