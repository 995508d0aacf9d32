/*
 * Builds a premium shop list from in-app purchase item data that each subclass supplies through
 * GetIAPItemData. ShowList takes one of three paths: it reuses rows already built and
 * re-subscribes to receipt validation, it finishes setup at once if the store is open, or it waits
 * for StoreOpenEvent behind a waiting alert. CompleteStoreSetup keeps the first usable product in
 * each category and fills the rows one by one in a coroutine. Receipt validation then calls
 * CheckAllProducts, which rebuilds the list when the number of valid products changes. It
 * refreshes the rows when a timed offer has run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using lib.inGameStore;
using lib.locale;
using lib.utils;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using AssetBundles;

public abstract class ListControlPremiumShopBaseClass : ListCollectionBaseClass
{
	[SerializeField]
	private GameObject _listItemPrefab;

	public event EventHandler ExitStore;

	private List<ListItemDataPremiumClass> _dataList;

	/// <summary>
	/// Longest localized price string seen so far. It is only ever raised, in
	/// CreateInAppPurchaseItemObject, and is never lowered here.
	/// </summary>
	private int _longestPriceLength;

	/// <summary>
	/// Stays false until the first CheckAllProducts call has finished, so that first call never
	/// runs the count-based rebuild.
	/// </summary>
	private bool _isDataInitialised;

	private string _selectedGlowingPromotionId = string.Empty;
	public string SelectedGlowingPromotionId
	{
		get { return _selectedGlowingPromotionId; }
		set { _selectedGlowingPromotionId = value; }
	}

	public override void Initialise()
	{
		base.Initialise();
	}

	public override void ShowList(float inDelayTime = 0)
	{
		if (_dataList != null)
		{
			// Unsubscribes first, so a second ShowList does not add a duplicate handler, while the
			// other shop lists keep theirs.
			InAppPurchaseStore.ReceiptValidationEvent -= CheckAllProducts;
			InAppPurchaseStore.ReceiptValidationEvent += CheckAllProducts;
		}
		else if (IAP.Obj.StoreOpen)
		{
			CompleteStoreSetup();
		}
		else
		{
			// display waiting alert
			IAP.Obj.StoreOpenEvent += CompleteStoreSetup;
			// The callback unsubscribes from StoreOpenEvent so that a late store open cannot build
			// the list behind the error. It then shows the last IAP error, or a generic message
			// when there is none, and closing that alert raises ExitStore.
			AlertManager.ShowWaitingForServerAlert(null, () =>
			{
				IAP.Obj.StoreOpenEvent -= CompleteStoreSetup;
				string errorMsg;
				if (String.IsNullOrEmpty(IAP.Obj.LastIapErrorMessage)) {
					errorMsg = Loc.T("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE") + "(9)";
				}
				else {
					errorMsg = IAP.Obj.LastIapErrorMessage;
				}

				string errorTitle = Loc.T("In App Purchase not available", "IDS_IAP_UNAVAILABLE_TITLE");
				AlertManager.ShowAlertOk(errorMsg, errorTitle,  AlertClass.Type.ALERT_STOP, () =>
				{
					if (ExitStore != null)
						ExitStore(this, EventArgs.Empty);
				});
			}, 3);

		}
		// Runs on every path, so the list is shown while its rows may still be waiting for store
		// data.
		base.ShowList(inDelayTime);
	}

	protected void CompleteStoreSetup()
	{
		// Needed when this runs from StoreOpenEvent; on the direct path the removal finds no
		// handler and does nothing.
		IAP.Obj.StoreOpenEvent -= CompleteStoreSetup;
		AlertManager.HideWaitingForServerAlert();
		List<ListItemDataPremiumClass> productItems = RetrieveProductInfoFromJSON();
		// The coroutine waits 0.1 s before each row, so _dataList is set before all of its rows
		// exist.
		StartCoroutine(SetupListItems(productItems));
		_dataList = productItems;
		GameClass.Obj.GameData.SpecialOffersSeen = true;
	}

	private List<ListItemDataPremiumClass> RetrieveProductInfoFromJSON()
	{
		JSONNode itemData = GetIAPItemData();
		List<ListItemDataPremiumClass> productItems = new List<ListItemDataPremiumClass>();
		// Walks each category and then its products. A product is kept only if it is valid for the
		// device, is not an already owned unique item and is still valid, and CreateItemData does
		// not return null. For a category holding [A invalid, B valid, C valid], only B is added.
		for (int i = 0; i < itemData.Count; i++)
		{ //iterate the categories
			JSONNode catJson = itemData[i];
			for (int j = 0; j < catJson.Count; j++)
			{ //iterate products in that category
				JSONNode productJson = catJson[j];
				if (GameShopClass.IsProductValidForDevice(productJson) &&
				    !GameShopClass.IsUniqueProductAlreadyOwned(productJson) &&
				    GameShopClass.IsProductPermanentOrIsStillValid(productJson))
				{
					//need to extract localized price from the product
					ListItemDataPremiumClass productItem = CreateItemData(productJson);
					if (productItem != null)
					{
						productItems.Add(productItem);
						break; //exit our inner loop to save checking other products in the tab.
					}
				}
				
			}
		}
		return productItems;
	}

	/// <summary>
	/// Rows are reused by index. When i equals Count, a new row is made from the prefab and
	/// appended; otherwise row i gets the new data and is shown. With 2 rows and 3 products, rows 0
	/// and 1 are updated and row 2 is created. Extra rows are not removed here, so callers that
	/// change the count call RunTimeReset first.
	/// </summary>
	private IEnumerator SetupListItems(List<ListItemDataPremiumClass> inProductItems)
	{
		for (int i = 0; i < inProductItems.Count; i++)
		{
			yield return new WaitForSeconds(0.1f);
			if (i == Count)
			{
				GameObject listItemObject = Instantiate (_listItemPrefab);
				ListItemPremiumBaseClass listItem = listItemObject.GetComponent<ListItemPremiumBaseClass>();
				listItem.transform.SetParent(transform, false);
				listItem.transform.localScale = Vector3.one;
				listItem.Data = inProductItems[i];
				AddItem(listItem, false, true);
			}
			else
			{
				ReplaceData(i, inProductItems[i]);
				ShowItem(i);
			}
		}
		// Subscribes only after every row is set up, so receipt checks never run against a
		// half-built list; unsubscribing first keeps a rebuilt list subscribed once.
		InAppPurchaseStore.ReceiptValidationEvent -= CheckAllProducts;
		InAppPurchaseStore.ReceiptValidationEvent += CheckAllProducts;
	}

	protected abstract JSONNode GetIAPItemData();

	public void CheckAllProducts()
	{
		// A full rebuild needs three things at once: the store is open, the number of valid
		// products differs from the number of rows, and an earlier call has already run.
		if (IAP.Obj.StoreOpen && (Count != RetrieveProductInfoFromJSON().Count) && _isDataInitialised)
		{
			//rebuild full list
			RunTimeReset();
			CompleteStoreSetup();
		}
		//check if any products gone outdated
		if (_dataList != null)
		{
			for (int i = 0; i < _dataList.Count; i++)
			{
				// Entries with ProductEndTime of 0 or below, including the default -1, are not
				// checked for expiry.
				if (_dataList[i].ProductEndTime > 0 && IsListItemOutdated(_dataList[i]))
				{
					// One outdated entry is enough to refresh every row, so the loop stops at the
					// first one.
					ReplaceAllData();//update in case any display labels needs to be updated
					break;
				}
			}
		}
		_isDataInitialised = true;
	}

	/// <summary>
	/// An item is outdated once server time passes its end time, unless the end time is -1. It is
	/// also outdated if any bit of its UserFlag is set in the player's PreferenceFlags. For
	/// example, UserFlag 4 with flags 6 gives 6 &amp; 4 = 4, so the item is outdated. A UserFlag of
	/// 0 never matches.
	/// </summary>
	protected virtual bool IsListItemOutdated(ListItemDataPremiumClass inData)
	{
		//checking end time
		int endTime = inData.ProductEndTime;
		int serverTime = GameClass.Obj.ServerTimeNow;
		bool isTimeLater = serverTime > endTime && endTime != -1;

		//checking userflag
		bool isUserFlagActive = ((GameClass.Obj.GameData.PreferenceFlags & inData.UserFlag) != 0);

		return isTimeLater || isUserFlagActive;
	}

	/// <summary>
	/// With no product type, the list is always rebuilt. With the pearls or essence type, it is
	/// rebuilt only when the matching screen or popup is active. An empty string or any other type
	/// changes nothing.
	/// </summary>
	protected void ReplaceAllData(string inProductType = null)
	{
		
		var shouldReplace = inProductType == null;
		//recheck screen if still active at this moment
		if (!String.IsNullOrEmpty(inProductType))
		{
			if (inProductType == ListItemDataPremiumClass.IAP_PEARLS)
			{
				var screen = GameController.Obj.GetScreen<ScreenShopGetPearlsClass>();
				var popup = GameController.Obj.GetPopup<PopupGetPearlsClass>(); //can also display properly if opened from gift or contests
				if (screen.isActiveAndEnabled || popup.isActiveAndEnabled)
				{
					shouldReplace = true;
				}
			}
			else if (inProductType == ListItemDataPremiumClass.IAP_ESSENCE)
			{
				var screen = GameController.Obj.GetScreen<ScreenShopGetEssencesClass>();
				var popup = GameController.Obj.GetPopup<PopupGetEssenceClass>();
				if (screen.isActiveAndEnabled || popup.isActiveAndEnabled)
				{
					shouldReplace = true;
				}
			}
		}

		if (shouldReplace)
		{
			List<ListItemDataPremiumClass> productItems = RetrieveProductInfoFromJSON();
			// If the row count differs, the list is reset and refilled through the coroutine.
			// Otherwise each row is updated in place and shown.
			if (Count != productItems.Count)
			{
				RunTimeReset();
				StartCoroutine (SetupListItems (productItems));
			}
			else
			{
				for (int i = 0; i < productItems.Count; i++)
				{
					ReplaceData(i, productItems[i]);
					ShowItem(i);
				}
			}
			_dataList = productItems;
		}
	}

	public int LongestPriceLength
	{
		get { return _longestPriceLength; }
	}


	/// <summary>
	/// Returns null and reports an error when the product has no identifier;
	/// RetrieveProductInfoFromJSON skips null results. A valid product also updates
	/// LongestPriceLength.
	/// </summary>
	protected ListItemDataPremiumClass CreateInAppPurchaseItemObject(ProductClass inProduct,
		JSONClass inJsonData)
	{
		ListItemDataPremiumClass itemData = null;
		if (!String.IsNullOrEmpty(inProduct.Identifier))
		{
			itemData = new ListItemDataPremiumClass(inJsonData, inProduct.Identifier, inProduct.LocalizedPrice);
			if (inProduct.LocalizedPrice.Length > _longestPriceLength)
			{
				_longestPriceLength = inProduct.LocalizedPrice.Length;
			}
		}
		else
		{
			GameClass.HandleError("Failed to create item data for " + inJsonData["id"].Value +
			                      ". inProduct.Identifier was null or empty");
		}
		return itemData;
	}

	/// <summary>
	/// Handles only the pearls and essence types, and any other type yields null. The product must
	/// exist in the store and pass the special-offer check.
	/// </summary>
	protected virtual ListItemDataPremiumClass CreateItemData(JSONNode inJson)
	{
		ListItemDataPremiumClass itemData = null;
		var type = inJson["type"].Value;
		if (type == ListItemDataPremiumClass.IAP_PEARLS || type == ListItemDataPremiumClass.IAP_ESSENCE)
		{
			var product = InAppPurchaseStore.GetProductByIdentifier(inJson["id"]);
			if (product != null)
			{
				bool validProduct = GameShopClass.IsSpecialOfferProductValid(inJson);
				if (validProduct)
					itemData = CreateInAppPurchaseItemObject(product, inJson.AsObject);
			}
		}

		return itemData;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Stops the hidden list from reacting to receipt validation. ShowList and SetupListItems
		// subscribe again.
		InAppPurchaseStore.ReceiptValidationEvent -= CheckAllProducts;
	}
}
