/*
 * Hosts the zen pond screen, showing either the player's own pond or a friend's, chosen by the
 * context given to SetContext before the screen is added. On Add, the own pond repopulates
 * decorations only when the loaded uid differs, then tries to place a pending decoration given by
 * Tid. A friend's pond is populated from the decoration data passed in. Touch-handler events open
 * an editing panel whose buttons cancel, remove, clone, confirm or buy the selected decoration.
 * Buying goes through the in-app store's success event or an essence confirmation alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using SimpleJSON;

public class ScreenZenPondClass : ScreenPanelBaseClass
{
	#region publics & serialized privates
	public delegate void RemovingPlacedDecorationEditEventHandler();
	/// <summary>
	/// This static delegate is raised only when a decoration that was already saved in game data is
	/// removed; it is null when nothing subscribes.
	/// </summary>
	public static RemovingPlacedDecorationEditEventHandler RemovedPlacedDecorationEditEvent = null;

 #pragma warning disable 0649
	[SerializeField] private ZenPondClass _myPond;
	[SerializeField] private Transform _decorationButtonPanel;
	[SerializeField] private Button _decorationShopButton;
	[SerializeField] private Button _myKoiButton;
	[SerializeField] private Button _cameraButton;
	[SerializeField] private RipplingButtonClass _cancelButton;
	[SerializeField] private RipplingButtonClass _removeDecorationButton;
	[SerializeField] private RipplingButtonClass _placeAnotherButton;
	[SerializeField] private RipplingButtonClass _confirmButton;
	[SerializeField] private RipplingButtonClass _buyButton;
	[SerializeField] private Text _priceText;
	[SerializeField] private Image _essencePriceIcon;
	[SerializeField] private Text _previewText;
	[SerializeField] private Text _buyText;
#pragma warning restore 0649
	#endregion



	#region private variables
	/// <summary>
	/// Created on first use. Tid holds the decoration type to place or the one being edited.
	/// </summary>
	private ScreenZenPondParameters _currentParams = null;
	/// <summary>
	/// True when the player holds more of the selected type, or when the selected placement is
	/// already saved.
	/// </summary>
	private bool _selectedDecorationOwned = false;
	/// <summary>
	/// Holds the uid whose decorations are loaded in the pond, so a later Add can skip
	/// repopulating. Null forces a repopulate.
	/// </summary>
	private string _currentUidDataInPond = null;
	/// <summary>
	/// Static, so IsInUserPond reports the pond kind chosen by the most recent Add.
	/// </summary>
	private static bool _inUserPond = false;
	#endregion



	#region properties
	public static bool IsInUserPond { get { return _inUserPond; } }
	#endregion
	#region private methodss
	#endregion



	#region public methodss
	public class ScreenZenPondParameters
	{
		public string Uid;
		public int? Tid;
		public List<ZenPondDecorationDataClass> decoData;
		public List<GeneticsClass> fishData;
	}

	/// <summary>
	/// Reuses one parameters object and overwrites all four fields, including with nulls.
	/// </summary>
	public void SetContext(string inUid, int? inTid, List<ZenPondDecorationDataClass> inDecoData, List<GeneticsClass> inFishData)
	{
		if (_currentParams == null)
		{
			_currentParams = new ScreenZenPondParameters();
		}
		_currentParams.Uid = inUid;
		_currentParams.Tid = inTid;
		_currentParams.decoData = inDecoData;
		_currentParams.fishData = inFishData;
	}

	public void ResetPond()
	{
		// Clearing the loaded uid makes the next Add repopulate the player's decorations.
		_currentUidDataInPond = null;
		SetContext(null, null, null, null);
		_myPond.ResetPond();
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		GameDataClass gameData = GameClass.Obj.GameData;

		base.SetActive(inActive, inMode);

		if (_myPond != null)
		{
			_myPond.SetActive(inActive, inMode);
		}

		if (inActive)
		{
			if (inMode == Mode.Add)
			{
				if (_currentParams == null)
				{
					SetContext(null, null, null, null);
				}

				// A null Uid or the player's own Uid selects the player's pond.
				if(_currentParams.Uid == null || _currentParams.Uid == gameData.PlayerProfile.Uid)
				{
					_inUserPond = true;

					string currentUid = gameData.PlayerProfile.Uid;
					// On a first visit, or after a friend's pond, the handler is subscribed and
					// the decorations are populated, and placement waits for completion. If the
					// player's decorations are already loaded, for example when returning from the
					// shop with a Tid, placement happens at once.
					if (_currentUidDataInPond != currentUid)
					{
						_currentUidDataInPond = currentUid;
						ZenPondClass.DecorationPopulationCompleteHandler += TryPlaceNewDecoration;
						_myPond.PopulateDecorations(gameData.ZenPondDecorationPlacements);
					}
					else
					{
						TryPlaceNewDecoration();
					}
				}
				else
				{
					_inUserPond = false;

					// Recording the friend's uid means the next own-pond visit sees a different
					// uid and repopulates.
					_currentUidDataInPond = _currentParams.Uid;
					_myPond.PopulateDecorations(_currentParams.decoData);
				}

				_headerProperties.text = _inUserPond ? Loc.T("My Pond", "IDS_ZENPOND_HEADER") : GameClass.Obj.GameData.GetFriend(_currentParams.Uid).Name;

				// The camera and shop buttons stay hidden while the editing panel is open.
				_cameraButton.gameObject.SetActive(_inUserPond && !_decorationButtonPanel.gameObject.activeSelf);
				_decorationShopButton.gameObject.SetActive(_inUserPond && !_decorationButtonPanel.gameObject.activeSelf);
				_currencyBox.gameObject.SetActive(_inUserPond);
			}

			// Fish are refreshed on every activation, not only on Add.
			_myPond.RefreshPondFishes(_inUserPond ? gameData.FishList : _currentParams.fishData);
		}
		else if (_hasInit)
		{
			if (inMode == Mode.Remove)
			{
				if (_inUserPond)
				{
					ZenPondTouchHandlerClass.TrySaveDecorationEditsToServer();
				}
				else
				{
					// Clearing the friend Uid makes the next Add default to the player's pond
					// unless a new context is set. Tid is cleared in both cases so a pending
					// placement is not repeated.
					_currentParams.Uid = null;
				}

				_currentParams.Tid = null;
			}
		}
	}

	protected override void Initialise()
	{
		base.Initialise();

		_myPond.Initialise();
		_decorationShopButton.onClick.AddListener(delegate ()
		{
			ScreenShopClass shopScreen = GameController.Obj.screenNavigator.GetScreen<ScreenShopClass>();
			// If the shop is already on the stack, this goes back to it instead of pushing a
			// second copy.
			if (GameController.Obj.screenNavigator.IsInStack(shopScreen))
			{
				BackButtonTriggeredHandler();
			}
			else
			{
				GameController.Obj.screenNavigator.Push(typeof(ScreenShopDecorationClass));
			}
		});
		// These ripple handlers are assigned with =, so each replaces whatever handler the button
		// held before.
		_cancelButton.RippleEndEvent = CancelTriggeredHandler;
		_removeDecorationButton.RippleEndEvent = RemoveTriggeredHandler;
		_placeAnotherButton.RippleEndEvent = PlaceAnotherTriggeredHandler;
		_confirmButton.RippleEndEvent = ConfirmButtonTriggeredHandler;
		_buyButton.RippleEndEvent = BuyButtonTriggeredHandler;
		_cameraButton.onClick.AddListener(CameraButtonHandler);

		_previewText.text = Loc.T("Preview", "IDS_PREVIEW_LABEL");
		_buyText.text = Loc.T("Buy", "IDS_BUY_LABEL");

		ZenPondTouchHandlerClass.OnDecorationSelectedEvent += UpdateDecorationEditingPanel;
		ZenPondTouchHandlerClass.OnCancelEditEvent += DeactivateDecorationEditingPanel;
	}

	public override void BackButtonTriggeredHandler()
	{
		// While a decoration is being edited, back cancels the edit instead of leaving the screen.
		if (ZenPondTouchHandlerClass.IsEditing)
		{
			CancelTriggeredHandler();
		}
		else
		{
			base.BackButtonTriggeredHandler();
		}
	}

	public override void StartTransition(ScreenNavigator.Direction direction, ScreenPanelBaseClass.Mode inMode, ref ScreenNavigator.OnTransitionUpdate outUpdateCallback, ref ScreenNavigator.OnTransitionComplete outCompleteCallback)
	{
		base.StartTransition(direction, inMode, ref outUpdateCallback, ref outCompleteCallback);
		// Replaces the base completion callback. Touch input stays off during every transition and
		// comes back on only when a forward one completes.
		outCompleteCallback = TransitionCompleteHandler;
		_myPond.SetTouchHandlerActiveTo(false);
	}

	private void TransitionCompleteHandler(ScreenNavigator.Direction direction, ScreenPanelBaseClass.Mode mode)
	{
		if(direction == ScreenNavigator.Direction.FORWARD)
		{
			_myPond.SetTouchHandlerActiveTo(true);
		}
	}

	private void TryPlaceNewDecoration()
	{
		// The handler unsubscribes itself so it runs once per population. It does nothing when no
		// Tid is pending.
		ZenPondClass.DecorationPopulationCompleteHandler -= TryPlaceNewDecoration;
		if (_currentParams.Tid != null)
		{
			_myPond.PlaceNewDecoration((int)_currentParams.Tid);
		}
	}

	private void UpdateDecorationEditingPanel()
	{
		// Ownership means more of this type are held, or this exact placement is already saved.
		// Owned decorations get remove, place-another and confirm buttons. Others get buy, a
		// preview label and a price.
		_currentParams.Tid = _myPond.SelectedDecorationData.tid;
		_selectedDecorationOwned = GameClass.Obj.GameData.HasMoreDecorationOfType((int)_currentParams.Tid);

		if(!_selectedDecorationOwned)
		{
			_selectedDecorationOwned = GameClass.Obj.GameData.ZenPondDecorationPlacements.Contains(_myPond.SelectedDecorationData);
		}

		_removeDecorationButton.gameObject.SetActive(_selectedDecorationOwned);
		_placeAnotherButton.gameObject.SetActive(_selectedDecorationOwned);
		_confirmButton.gameObject.SetActive(_selectedDecorationOwned);
		_buyButton.gameObject.SetActive(!_selectedDecorationOwned);
		_previewText.transform.parent.gameObject.SetActive(!_selectedDecorationOwned);

		if (!_selectedDecorationOwned)
		{
			// The cast requires Tid to be set, which it was on the first line of this method.
			switch (ZenPondDecorationManagerClass.GetDecoType((int)_currentParams.Tid))
			{
				case ZPDecoType.IAP:
					_essencePriceIcon.gameObject.SetActive(false);
					_priceText.gameObject.SetActive(true);
					_priceText.text = ZenPondDecorationManagerClass.GetIapLocalisedPrice((int)_currentParams.Tid);
					break;
				case ZPDecoType.ESSENCE:
					_essencePriceIcon.gameObject.SetActive(true);
					_priceText.gameObject.SetActive(true);
					_priceText.text = ZenPondDecorationManagerClass.GetEssencePrice((int)_currentParams.Tid);
					break;
				case ZPDecoType.NON_PURCHASABLE:
					_essencePriceIcon.gameObject.SetActive(false);
					_priceText.gameObject.SetActive(false);
					GameClass.HandleError("Should not have come into ZenPond with a non-purchasable decoration if player does not own it.", true);
					break;
			}
		}
		else
		{
			_essencePriceIcon.gameObject.SetActive(false);
			_priceText.gameObject.SetActive(false);
		}

		// Only the first selection swaps the shop, camera and back buttons for the panel; later
		// selections just refresh the buttons.
		if (!_decorationButtonPanel.gameObject.activeSelf)
		{
			_decorationButtonPanel.gameObject.SetActive(true);
			_decorationShopButton.gameObject.SetActive(false);
			_cameraButton.gameObject.SetActive(false);
			_backButton.gameObject.SetActive(false);
		}
	}

	private void DeactivateDecorationEditingPanel()
	{
		if(_decorationButtonPanel.gameObject.activeSelf)
		{
			_decorationButtonPanel.gameObject.SetActive(false);
			_decorationShopButton.gameObject.SetActive(true);
			_cameraButton.gameObject.SetActive(true);
			_backButton.gameObject.SetActive(true);
		}
	}

	private void CancelTriggeredHandler()
	{
		// A saved placement has its edits discarded. A new, unsaved one is taken out of the pond
		// entirely.
		if (_selectedDecorationOwned && GameClass.Obj.GameData.ZenPondDecorationPlacements.Contains(_myPond.SelectedDecorationData))
		{
			_myPond.StopEditingAndDiscardChanges();
		}
		else
		{
			_myPond.RemoveDecorationFromPond();
		}
	}

	private void RemoveTriggeredHandler()
	{
		// Game data changes only for a placement that was saved. The pond removes the decoration
		// in every case.
		if (GameClass.Obj.GameData.ZenPondDecorationPlacements.Contains(_myPond.SelectedDecorationData))
		{
			GameClass.Obj.GameData.RemoveDecoration(_myPond.SelectedDecorationData);

			if (RemovedPlacedDecorationEditEvent != null)
			{
				RemovedPlacedDecorationEditEvent.Invoke();
			}
		}
		_myPond.RemoveDecorationFromPond();
		AudioClass.Play("Zen_SFX_Deco_Keep");
	}

	private void PlaceAnotherTriggeredHandler()
	{
		if (ZenPondDecorationManagerClass.GetDecoType(_myPond.SelectedDecorationData.tid) == ZPDecoType.NON_PURCHASABLE)
		{
			AlertManager.ShowAlertOk(Loc.T("This is a non-purchasable decoration.\nYou cannot buy more.", "IDS_CANNOT_BUY_MORE"),
				Loc.T("Non-purchasable decoration", "IDS_NON_PURCHASABLE_DECORATION"), AlertClass.Type.ALERT_STOP);
		}
		else
		{
			// The current placement is saved before it is cloned. The panel is then refreshed
			// because ownership can change after the clone.
			ZenPondDecorationManagerClass.SavePlacedDecorationToGameData(_myPond.SelectedDecorationData);
			_myPond.PlaceAnotherCurrentDecoration();
			UpdateDecorationEditingPanel();
			AudioClass.Play("Zen_SFX_Deco_Clone");
		}
	}

	public void ConfirmButtonTriggeredHandler()
	{
		ZenPondDecorationManagerClass.SavePlacedDecorationToGameData(_myPond.SelectedDecorationData);
		_myPond.StopEditing();
	}

	public void BuyButtonTriggeredHandler()
	{
		// Requires a non-null Tid; casting a null int? throws.
		JSONNode decorationJson = ZenPondDecorationManagerClass.CheckForAdditionalArray(GameClass.Obj.ZenPondDecorationData[(int)_currentParams.Tid]);
		int tidStore = (int)_currentParams.Tid;
		switch(ZenPondDecorationManagerClass.GetDecoType(tidStore))
		{
			case ZPDecoType.IAP:
				InAppPurchaseStore.BuyConsumable(decorationJson["id"].Value, "iapDeco");
				// Removing first keeps a buy tapped again after a cancelled one subscribed once.
				InAppPurchaseStore.PurchaseSuccessEvent -= DecorationPurchaseSuccessHandler;
				InAppPurchaseStore.PurchaseSuccessEvent += DecorationPurchaseSuccessHandler;
				break;
			case ZPDecoType.ESSENCE:
				string decoName = Loc.T(decorationJson["name"].Value, decorationJson["ids"].Value);
				string priceStr = ZenPondDecorationManagerClass.GetEssencePrice(tidStore);
				// With a price string of "50", the default text becomes "50 essence".
				string formattedPrice = Loc.T(priceStr + " essence", "IDS_ESSENCE_PRICE", new string[] { priceStr });
				AlertManager.ShowAlertYesNo(Loc.T("Buy " + decoName + " for " + formattedPrice + "?", "IDS_PURCHASE_DECO_BODY", new string[] { decoName, formattedPrice }), Loc.T("Confirmation", "IDS_PURCHASE_DECO_TITLE"), AlertClass.Type.ALERT_INFO, ConfirmBuyWithEssenceHandler);
				break;
			case ZPDecoType.NON_PURCHASABLE://  `This is an error - we should not get here!`
				break;
		}
	}

	//Perform actual purchase here
	private void ConfirmBuyWithEssenceHandler()
	{
		// Runs when the Yes button of the confirmation is chosen. The record string has the form
		// "|tid|price|essence", so tid 7 at price 50 gives "|7|50|essence". On success, the owned
		// count rises before the placement is saved and editing ends. A null price does nothing.
		int tidStore = (int)_currentParams.Tid;
		int? essencePrice = ZenPondDecorationManagerClass.GetEssencePriceAsInt(tidStore);
		if (essencePrice != null)
		{
			bool success = GameShopClass.BuyEssenceItem("DCO", "|" + _currentParams.Tid + "|" + (int)essencePrice + "|essence", (int)essencePrice, tidStore, -1, ServerInterfaceClass.DeliveryType.Guaranteed);
			if (success)
			{
				GameClass.Obj.GameData.IncrementDecorationOwned((int)_currentParams.Tid);
				AddNewPlacedDecorationToGameData();
				_myPond.StopEditing();
			}
		}
		else
		{
			//Error - The price of the essence is null!
		}
	}

	private void CameraButtonHandler()
	{
		ZKNativeShare.Obj.ShareZenPond(Camera.main);
	}

	private void DecorationPurchaseSuccessHandler(URLVariables inData)
	{
		// Unsubscribes on the first success event. Only productType "iapDeco", the tag given to
		// BuyConsumable, completes the placement.
		InAppPurchaseStore.PurchaseSuccessEvent -= DecorationPurchaseSuccessHandler;
		string value;

		if (inData.tryGetSingleValue("productType", out value) && value == "iapDeco")
		{
			AddNewPlacedDecorationToGameData();
			_myPond.StopEditing();
		}
		else
		{
			GameClass.HandleError("[ScreenZenPondClass.cs] Decoration Purchase ErrorData: " + inData.ToString(), false);
		}
	}

	public void AddNewPlacedDecorationToGameData()	//Called from an anonymous event delegate from ZenPondDecorationManagerClass.AddNewDecorationToPond. Need to keep it public.
	{
		// Nothing is saved when no decoration is selected.
		if (_myPond.SelectedDecorationData != null)
		{
			ZenPondDecorationManagerClass.SavePlacedDecorationToGameData(_myPond.SelectedDecorationData);
		}
	}
	#endregion
}
