/*
 * Shows a popup of crafting rows. Each row turns one or two inputs (prey or gems) into a result (a
 * gem or a portal), shows collected/needed counts, and has a craft button. Show reads the fish's
 * gem progress data, then UpdateEquationRows builds each slot's image through GetPrefabBase. A
 * button press goes through CraftButtonTriggeredHandler to ProcessCraftButtonPress, which crafts
 * through the progress data, plays a sound or raises OnGemCrafted, flies a clone of the result
 * toward the row that consumes it, and refreshes every row's tick. _gemProgressData,
 * _portalCrafted and _levelToShow are set only in Show, so Show must run before rows are built or
 * pressed. For non-paying players, banner ads are handled when the fade-in completes, and
 * StartHide hides the banner and may try an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using lib.utils;
using lib.locale;

public class PopupLevelUnlockClass : PopupBaseClass
{
	// PRIVATE STATIC CONSTANTS

	private const float PULSE_TIME = 0.5f;

	// EXPOSED MEMBER VARIABLES

    [SerializeField]
    private Transform _scrollRectContentTransform = null;
    [SerializeField]
    private Text _craftGemsText = null;
    [SerializeField]
    private Text _dailyChallengesText = null;
	[SerializeField]
	private List<CraftPanelClass> _unlockEquationRowList = null;

	// PRIVATE MEMBER VARIABLES

	private int _levelToShow;
    /// <summary>
    /// Clones still flying, kept so StartHide can destroy any whose coroutine has not finished yet.
    /// </summary>
    private List<RectTransform> _gemCloneList;
    private GemProgressDataClass _gemProgressData;
    /// <summary>
    /// Copy of PortalCrafted taken in Show; set true on the first portal craft so the activation
    /// sound, treasure handler and hide run once, and read on removal to notify the pond.
    /// </summary>
    private bool _portalCrafted;

	// PUBLIC EVENTS

    public delegate void OnGemCraftedHandler(int inGemColor);
    /// <summary>
    /// Static event raised with GemColourFromID of the result whenever a craft leaves PortalCrafted
    /// false.
    /// </summary>
    public static event OnGemCraftedHandler OnGemCrafted;

	// PROTECTED/PRIVATE METHODS
	
	protected override void Initialise()
	{
		_title.text = Loc.T("Catch prey, craft them into gems,\nactivate the symbol and expand the pond", "IDS_UNLOCK_NEXT_LEVEL_TITLE");
        _craftGemsText.text = Loc.T("Craft Gems", "IDS_CRAFT_GEMS");
        _dailyChallengesText.text = Loc.T("Daily Quests", "IDS_DAILY_CHALLENGES");
		base.Initialise();

        _gemCloneList = new List<RectTransform>();
	    // The button variable is declared inside the loop, so each listener captures its own
	    // button; the handler then finds the row index from that button's parent panel.
	    for (int index = 0; index < _unlockEquationRowList.Count; ++index)
		{
			Button button = _unlockEquationRowList[index].CraftButton ;
			button.onClick.AddListener(() => CraftButtonTriggeredHandler(button));
        }
	}

    protected override void OnFadeInComplete()
    {       
        // Paying players get any banner destroyed; others see it now if available, or else a
        // reload is requested after a failed load and AdLoadedHandler shows it once loaded;
        // StartHide removes that subscription.
        if (!GameClass.Obj.FlagPayingPlayer)
        {
            AdsManager adsManager = AdsManager.Obj;
            Common.OutputAppendText("TryShowBannerAd()", 4096u);
            if (adsManager.IsBannerAvailable())
            {
                ShowBannerAd();
            }
            else
            {
                if (adsManager.BannerFailedToLoad())
                {
                    Common.OutputAppendText("TryShowBannerAd() _adBanner == null", 4096u);
                    AdsManager.Obj.BannerLoadAd();
                }
                AdsManager.Obj.OnBannerLoaded += AdLoadedHandler;
            }
        }
        else
        {
            AdsManager.Obj.BannerDestroy();
        }

        base.OnFadeInComplete();      
    }

    protected override void OnFadeOutComplete(ScreenPanelBaseClass.Mode inMode)
    {
        // Only on full removal: the slot images are destroyed and the list cleared, because
        // UpdateEquationRows appends new ones on every Show; the rows are deactivated so that only
        // rows re-enabled next time appear.
        if (inMode == ScreenPanelBaseClass.Mode.Remove)
        {
            for (int rowIndex = 0; rowIndex < _unlockEquationRowList.Count; rowIndex++)
            {
                CraftPanelClass row = _unlockEquationRowList[rowIndex];
                for (int imageIndex = row.SlotImages.Count - 1; imageIndex >= 0; imageIndex--)
                {
                    Destroy(row.SlotImages[imageIndex]);
                }

                row.SlotImages.Clear();

                _unlockEquationRowList[rowIndex].gameObject.SetActive(false);
            }

            // The pond is told about the portal if it was crafted before opening or during this
            // visit.
            if (_portalCrafted)
            {
                PondClass.Obj.GemPortalCreated();
            }

            ScreenPondClass.Obj.header.DelayedChoosePreyHint(1f);
        }

        base.OnFadeOutComplete(inMode);
    }

	public override void Show()
	{
		base.Show();

		GeneticsClass genetics = PondClass.Obj.Fish.Genetics;
        _gemProgressData = genetics.Gems;
        _portalCrafted = _gemProgressData.PortalCrafted;
		_levelToShow = genetics.PortalLevel;

		// Update row visibility
        _gemProgressData.CheckForCraftingHiddenRows(0);
        _gemProgressData.CheckForCraftingHiddenRows(1);

		// StartHide makes the buttons non-interactable and CheckRowCompleted hides them on
		// completed rows, so both are reset here before UpdateEquationRows hides them again where
		// needed.
		SetButtonsActive(true);
		SetButtonsInteractable(true);

		UpdateEquationRows();
    }

    public override void StartHide()
    {
        // Clones still in flight are destroyed so none are left over the next screen.
        foreach (RectTransform gem in _gemCloneList)
        {
            Destroy(gem.gameObject);
        }
        _gemCloneList.Clear();

        // Blocks further crafting while the popup fades out.
        SetButtonsInteractable(false);

        // Unsubscribing stops a late banner load from showing the banner after the popup has
        // closed.
        AdsManager.Obj.OnBannerLoaded -= AdLoadedHandler;

        TryShowAdInterstitial();
        HideBannerAd();

		base.StartHide();
	}

	private void SetButtonsActive(bool inIsActive)
	{
		for (int i = 0; i < _unlockEquationRowList.Count; ++i)
		{
			_unlockEquationRowList[i].CraftButton.gameObject.SetActive(inIsActive);
		}
	}

	private void SetButtonsInteractable(bool inIsInteractable)
	{
		for (int i = 0; i < _unlockEquationRowList.Count; ++i)
		{
			_unlockEquationRowList[i].CraftButton.interactable = inIsInteractable;
		}
	}

	private void UpdateEquationRows() 
	{
		// Two layouts depend on row3_RowHasSecond. When it is true, the first input goes in Slot01
		// with the plus sign and the second input in Slot02. When it is false, the single input
		// goes in Slot02 and Slot01 and the plus sign are hidden. The result always goes in
		// Slot03.
		int rowLength = _gemProgressData.row3_length;

		for (int rowIndex = 0; rowIndex < rowLength; ++rowIndex) 
		{
            bool firstIsPrey = _gemProgressData.row3_RowHasSecond(rowIndex);
			CraftPanelClass row = _unlockEquationRowList[rowIndex];
			row.gameObject.SetActive(true);
			row.Index = rowIndex;

			// The glow line joins every row to the next one, so it is off on the last row only;
			// with rowLength 3, rows 0 and 1 show it.
			row.Glowline.enabled = !(rowIndex == rowLength - 1);
			GameObject slot = firstIsPrey ? row.Slot01 : row.Slot02;

			// First item
			// Get prefab image for type, id
			GameObject data01 = GetPrefabBase(
                _gemProgressData.row3_ItemTypeForRow(rowIndex, true), 
                _gemProgressData.row3_ItemIDForRow(rowIndex,true),
				slot.transform
    			);
			// Each created image is recorded in SlotImages so OnFadeOutComplete can destroy it.
			row.SlotImages.Add(data01);
			row.ImagePlus.SetActive(firstIsPrey);
			row.Slot01.SetActive(firstIsPrey);
			int collected = _gemProgressData.row3_ItemCollectedForRow(rowIndex, true);
			int countNeeded = _gemProgressData.row3_ItemCountForRow(rowIndex, true);

			if (firstIsPrey)
			{
				// Data01 is assigned only in the two-input layout; CheckRowCompleted checks it to
				// decide whether Count01 is in use.
				row.Data01 = data01;
				row.Count01.text = collected + "/" + countNeeded;
				// Example: 3 collected of 5 needed gives "3/5" in the short colour; 5 of 5 gives
				// the other colour.
				row.Count01.color = GetRowLabelColour(collected < countNeeded);

				// Second item
				data01 = GetPrefabBase(
                    _gemProgressData.row3_ItemTypeForRow(rowIndex, false), 
                    _gemProgressData.row3_ItemIDForRow(rowIndex, false),
                    row.Slot02.transform
					);
				row.SlotImages.Add(data01);
				row.Data02 = data01;

				int collected2 = _gemProgressData.row3_ItemCollectedForRow(rowIndex, false);
				int countNeeded2 = _gemProgressData.row3_ItemCountForRow(rowIndex, false);
				row.Count02.text = collected2 + "/" + countNeeded2;
				row.Count02.color = GetRowLabelColour(collected2 < countNeeded2);
			}
			else
			{
				// In the single-input layout, the first item's counts are shown in Count02.
				row.Data02 = data01;
				row.Count02.text = collected + "/" + countNeeded;
				row.Count02.color = GetRowLabelColour(collected < countNeeded);
			}
				
			// Result item
			GemLevelRowResultDataClass resultData = _gemProgressData.row3_ResultDataForRow(rowIndex);

			// Result Data item
			data01 = GetPrefabBase(resultData.type, resultData.id, row.Slot03.transform);
			row.SlotImages.Add(data01);
			row.Data03 = data01;

			// Craft button handling. Change button text if result is a portal

			PulsingButtonClass button = row.CraftButton;
			Text buttonText = button.GetComponentInChildren<Text>();

			// The button name is set to "Activate" or "Craft" here; CraftButtonTriggeredHandler
			// compares it with "Activate" to decide on the final-portal warning.
			if (resultData != null && resultData.type == GemItemType.portal) 
			{
				buttonText.text = Loc.T("Activate", "IDS_UNLOCK_LEVEL_ACTIVATE_BUTTON");
				button.name = "Activate";
			} 
			else 
			{
				buttonText.text = Loc.T("Craft", "IDS_UNLOCK_LEVEL_CRAFT_BUTTON");
				button.name = "Craft";				
			}

			// The button pulses only while the row can be crafted and no portal has been crafted.
			button.SetPulsing(_gemProgressData.row3_CanCraftRow(rowIndex) && !_portalCrafted);
			CheckRowCompleted(rowIndex);
		}
	}

	/// <summary>
	/// Builds one item image. Prey uses the "taskEat" sprite named after the prey from zkassets. A
	/// gem uses a colour layer plus a symbol layer from zkpond. A portal uses the level's portal
	/// sprite, so level 2 gives "symbol-portal-2-on". The image is parented without keeping its
	/// world position, so it takes the slot's layout.
	/// </summary>
	private GameObject GetPrefabBase(GemItemType inType, int inID, Transform inParent)
	{
		GameObject prefab = null;
		if (inType == GemItemType.prey) 
		{
            prefab = PrefabInstantiator.Obj.MakeUnlockPreyUI();
            string imageName = "taskEat" + PreyManagerClass.PreyNameFromPreyID(inID);
            prefab.GetComponent<Image>().sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", imageName, false);
		} 
		else if (inType == GemItemType.gem) 
		{
			prefab = PrefabInstantiator.Obj.MakeUnlockGemUI();

			// Asssign gem id if prey
			if (GemDataClass.GemHasNoColour (inID))
            {
                // A gem without a colour first gets its ID from AssignGemIDFromPreyEquation, and
                // the texture lookups below use that ID.
                inID = _gemProgressData.AssignGemIDFromPreyEquation(inID);
			}

			string colourLayerName = GemDataClass.GemColourTextureNameFromID(inID);

			if (!string.IsNullOrEmpty(colourLayerName)) 
			{
				prefab.GetComponent<Image>().sprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", colourLayerName, false);

				string symbolTextureName = GemDataClass.GemSymbolTextureNameFromID(inID);
				if (symbolTextureName == string.Empty)
				{
					// GetComponentsInChildren returns the root Image first, so index 1 is the
					// child Image holding the symbol layer.
					prefab.GetComponentsInChildren<Image>()[1].enabled = false;
				}
				else
				{
	                prefab.GetComponentsInChildren<Image>()[1].sprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", symbolTextureName, false);
	            }
			}
		} 
		else if (inType == GemItemType.portal) 
		{
			string texName = "symbol-portal-" + _levelToShow + "-on";
			prefab = PrefabInstantiator.Obj.MakeUnlockPortalUI();
            prefab.GetComponent<Image>().sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", texName, false);
		}
		prefab.transform.SetParent (inParent, false);
		return prefab;
	}
	
	private void CheckAllRowsForCompletion()
	{
		// Crafting one row can complete others, and a crafted portal completes all of them, so
		// every row is rechecked.
		for (int rowIndex = 0; rowIndex < _gemProgressData.row3_length; ++rowIndex)
		{
			CheckRowCompleted(rowIndex);
		}
	}

	private void CheckRowCompleted(int inRow)
	{
		// Once a portal is crafted, every row counts as completed: the button is hidden, the tick
		// is shown and the counts are hidden.
		bool rowHasBeenCompleted = _gemProgressData.PortalCrafted || _gemProgressData.row3_IsRowCompleted(inRow);

		// Hide button and show tick
		_unlockEquationRowList[inRow].CraftButton.gameObject.SetActive(!rowHasBeenCompleted);
		_unlockEquationRowList[inRow].ImageTick.SetActive(rowHasBeenCompleted);

		if (_unlockEquationRowList[inRow].Data01 != null) 
		{
			_unlockEquationRowList[inRow].Count01.enabled = !rowHasBeenCompleted;
		}

		_unlockEquationRowList[inRow].Count02.enabled = !rowHasBeenCompleted;
	}

	private void CraftButtonTriggeredHandler(Button inButton)
{	
		// Index was stored on the panel by UpdateEquationRows, so the button must stay a direct
		// child of its CraftPanelClass.
		int rowIndex = inButton.transform.parent.GetComponent<CraftPanelClass>().Index;

        // The JSON row for this level, with the level number as a string key such as "3", is used
        // only to word the refusal alert.
        JSONArray rows = GameClass.Obj.GemsData[_levelToShow.ToString()].AsArray;
        JSONClass data = rows[rowIndex] as JSONClass;

		if (!_gemProgressData.row3_CanCraftRow(rowIndex))
        {
            string title;
            if (data["result"]["type"].Value == "gem")
            {
                title = Loc.T("Cannot craft gem", "IDS_UNLOCK_LEVEL_CANNOT_CRAFT_TITLE");
            }
            else
            {
                title = Loc.T("Cannot activate symbol", "IDS_UNLOCK_LEVEL_CANNOT_ACTIVATE_TITLE");
            }

            string message;
            // The message is about prey if either input in the JSON is prey, otherwise about gems;
            // && binds tighter than ||, so each key check pairs with its own type test.
            if (data.ContainsKey("first") && data["first"]["type"].Value == "prey" ||
                data.ContainsKey("second") && data["second"]["type"].Value == "prey")
            {
                message = Loc.T("You need to catch more prey", "IDS_UNLOCK_LEVEL_PREYS");
            }
            else
            {
                message = Loc.T("You need to craft more gems", "IDS_UNLOCK_LEVEL_GEMS");
            }

            AlertManager.ShowAlertOk(message, title, AlertClass.Type.ALERT_STOP);
            return;
		}

		if (rowIndex >= 0) 
		{	
			// The warning appears only when activating the portal whose level equals
			// NumPortalsToAscend while an unmated partner fish is present. Choosing yes crafts;
			// choosing no closes the popup without crafting.
			if (inButton.name == "Activate" && 
				_gemProgressData.PortalLevel == PondClass.Obj.NumPortalsToAscend &&
				PondClass.Obj.PartnerFish != null && 
				!PondClass.Obj.PartnerFish.MatingTriggered) 
			{
				AlertManager.ShowAlertYesNo(Loc.T("You are about to Activate the final portal. This will remove any koi mate that might be in the pond. Do you wish to continue?", "IDS_LAST_PORTAL_MATE_WARNING"), 
					null, 
					AlertClass.Type.ALERT_WARNING,
					() => ProcessCraftButtonPress(rowIndex), 
					() => StartHide());
			} 
			else 
			{
				ProcessCraftButtonPress(rowIndex);
			}
		}
	}
	
	private void ProcessCraftButtonPress(int rowIndex) 
	{
		// Updates the progress data first; the PortalCrafted test below reads the state after this
		// craft.
		_gemProgressData.row3_CraftGem(rowIndex);
		
		if (_gemProgressData.PortalCrafted) 
		{
			// The activation steps run only on the first portal craft during this visit; the final
			// portal also removes an unmated partner fish, matching the earlier warning.
			if (!_portalCrafted) 
			{
				AudioClass.Play("Zen_SFX_Activate");
                TreasureManagerClass.Obj.GemPortalCraftedHandler();
				_portalCrafted = true;
				if (_gemProgressData.PortalLevel == PondClass.Obj.NumPortalsToAscend) 
				{
					if (PondClass.Obj.PartnerFish != null && !PondClass.Obj.PartnerFish.MatingTriggered)
					{
						PondClass.Obj.RemovePartnerFish();
					}
				}

				StartHide();
			}
		} 
		else 
		{
			int gemID = _gemProgressData.row3_ResultDataForRow(rowIndex).id;
			int colourID = GemDataClass.GemColourIndexFromID(gemID);
			// Colour indices start at 1, so colourID 3 plays CraftingSounds[2], and 0 or less
			// falls back to sound 0.
			int craftSoundIndex = (colourID > 0) ? colourID - 1 : 0;

            int colorInt = GemDataClass.GemColourFromID(gemID);
            if (OnGemCrafted != null)
            {
                OnGemCrafted(colorInt);
            }

			AudioClass.Play(GameClass.CraftingSounds[craftSoundIndex]);
		}

		// The animation and completion check run in both branches, including after StartHide has
		// begun for a portal.
		AnimateCraftGemPart1(rowIndex);
		CheckAllRowsForCompletion();
	}

	private void AnimateCraftGemPart1(int inRowIndex) 
	{
		// The crafted row's counts change at once; the receiving row's counts are refreshed only
		// when the clone lands.
		UpdateRowLabels(inRowIndex);

		int targetSide;
		int targetRow;
        // Gives the row and side that use the crafted result; negative values mean no receiving
        // row, and no animation runs.
        _gemProgressData.row3_FindCraftedGemTargetPoint(inRowIndex, out targetSide, out targetRow);

		if (targetSide >= 0 && targetRow >= 0) 
		{
            // Slot01 is the target only for side 0 of a two-input row; any other case lands on
            // Slot02, matching the layout in UpdateEquationRows.
            bool firstIsPrey = targetSide == 0 && _gemProgressData.row3_RowHasSecond(targetRow);
            
			RectTransform slot01rt = _unlockEquationRowList[targetRow].Slot01.GetComponent<RectTransform>();
			RectTransform slot02rt = _unlockEquationRowList[targetRow].Slot02.GetComponent<RectTransform>();

			float inX = (firstIsPrey) ? slot01rt.position.x : slot02rt.position.x;
			float inY = (firstIsPrey) ? slot01rt.position.y : slot02rt.position.y;

			Vector2 destination = new Vector2(inX, inY);
			Vector2 uiPosition = _scrollRectContentTransform.InverseTransformPoint(destination);

			// The clone copies the result image, is moved under the scroll content at the same
			// world position, and is tinted to 0.8 alpha on both its colour and symbol layers.
			GameObject clone = Instantiate(_unlockEquationRowList[inRowIndex].Data03).gameObject;
			RectTransform cloneRT = clone.GetComponent<RectTransform>();
			
			Color craftingItemColour = Color.white;
			craftingItemColour.a = 0.8f;
			cloneRT.SetParent(_scrollRectContentTransform);
			cloneRT.localScale = Vector3.one;
			cloneRT.position = _unlockEquationRowList[inRowIndex].Data03.GetComponent<RectTransform>().position;
			clone.GetComponent<Image>().color = craftingItemColour;
			if (clone.GetComponentsInChildren<Image>().Length > 1) 
			{
				clone.GetComponentsInChildren<Image>()[1].color = craftingItemColour;
			}

			// ignoreLayout stops the content's layout group from overriding the position the
			// coroutine sets.
			clone.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

			if (targetSide == 0)
			{
				_gemProgressData.row3_ItemCollectedForRow(targetRow, true);
			} 
			else 
			{
				_gemProgressData.row3_ItemCollectedForRow(targetRow, false);
			}
			
			StartCoroutine(AnimateCraftedGem(cloneRT, uiPosition.x, uiPosition.y, inRowIndex, targetRow));
            // Tracked so StartHide can destroy the clone if the popup closes mid-flight.
            _gemCloneList.Add(cloneRT);
		}
	}

	private IEnumerator AnimateCraftedGem(RectTransform inGem, float inTargetPosX, float inTargetPosY, int inRowIndex, int inTargetRowIndex) 
	{
		Vector3 currentPos = inGem.localPosition;
		Vector3 startPos = currentPos;

		// A move to the next row takes 0.3 s and any longer move takes 0.45 s; from row 1 to row 2
		// gives 0.3 s.
		float duration = (inTargetRowIndex - inRowIndex == 1) ? 0.3f : 0.45f;
		float elapsedTime = 0f;

		while (elapsedTime < duration)
		{
			yield return null;

			// Each step is capped at Time.maximumDeltaTime, so one long frame cannot make the
			// clone jump most of the way at once.
			elapsedTime += Mathf.Min(Time.maximumDeltaTime, Time.deltaTime);

			// x moves linearly and y eases out, which curves the path toward the target.
			currentPos.x = Common.Transition (elapsedTime, startPos.x, inTargetPosX, duration, Common.Transitions.LINEAR);
			currentPos.y = Common.Transition (elapsedTime, startPos.y, inTargetPosY, duration, Common.Transitions.EASE_OUT);

			inGem.localPosition = currentPos;
		}

		yield return new WaitForSeconds (0.05f);
		PulseImage (inGem.GetComponent<Image>());
		// The receiving row's label is updated only after the clone arrives and starts pulsing.
		UpdateRowLabels (inTargetRowIndex);
		yield return new WaitForSeconds (PULSE_TIME);

        _gemCloneList.Remove(inGem);
		Destroy (inGem.gameObject);
	}

	/// <summary>
	/// Follows the UpdateEquationRows layout: in a two-input row the second input's counts go to
	/// Count02 and the first's to Count01; in a single-input row the first input's counts go to
	/// Count02.
	/// </summary>
	private void UpdateRowLabels(int inRow)
	{
		int collected = _gemProgressData.row3_ItemCollectedForRow(inRow, true);
		int countNeeded = _gemProgressData.row3_ItemCountForRow(inRow, true);
		Text label;
		if (_gemProgressData.row3_RowHasSecond(inRow)) 
		{
			int collected2 = _gemProgressData.row3_ItemCollectedForRow(inRow, false);
			int countNeeded2 = _gemProgressData.row3_ItemCountForRow(inRow, false);
			label = _unlockEquationRowList[inRow].Count02;
			label.color = GetRowLabelColour(collected2 < countNeeded2);
			label.text = collected2 + "/" + countNeeded2;

			label = _unlockEquationRowList[inRow].Count01;
		} 
		else 
		{
			label = _unlockEquationRowList[inRow].Count02;
		}

		label.color = GetRowLabelColour(collected < countNeeded);
		label.text = collected + "/" + countNeeded;

		// Pulsing is re-evaluated because the new counts may change whether the row can be
		// crafted.
		_unlockEquationRowList[inRow].CraftButton.SetPulsing(_gemProgressData.row3_CanCraftRow(inRow) && !_portalCrafted);		
	}

	/// <summary>
	/// Returns the first colour when fewer items are collected than needed and the second
	/// otherwise, parsed from fixed hex strings.
	/// </summary>
	private Color GetRowLabelColour(bool inLessThan) 
	{
		Color colour;
		if (inLessThan)
		{
			ColorUtility.TryParseHtmlString("#973434", out colour);
		}
		else
		{
			ColorUtility.TryParseHtmlString("#013467", out colour);
		}
		return colour;
    }

	private void PulseImage(Image inImage)
	{
		// Reuses an existing EasyMonoBehaviour, or adds one the first time.
		EasyMonoBehaviour emb = inImage.GetComponent<EasyMonoBehaviour> ();
		if (emb == null)
		{
			emb = inImage.gameObject.AddComponent<EasyMonoBehaviour>();
		}

		// The image jumps to 1.25 scale and tweens back to 1 over PULSE_TIME with an overshooting
		// ease.
		emb.scaleX = 1.25f;
		emb.scaleY = 1.25f;
		
		Tween tween = new Tween(emb, PULSE_TIME, Common.Transitions.EASE_OUT_BACK, true);
		tween.scaleTo (1f);
		tween.Activate ();
    }

    // ADS

    private void ShowBannerAd()
    {
        Common.OutputAppendText("ShowBannerAd() !FlagPayingPlayer -> delayCall(ShowBannerAd)", 4096u);
        // A loaded banner stays hidden until enough login days have passed.
        if (GameClass.Obj.HaveEnoughLoginDaysPassedForBannerAds)
        {
            AdsManager.Obj.BannerShow();
        }
    }

    private void HideBannerAd()
    {
        AdsManager adsManager = AdsManager.Obj;
        if (adsManager.IsBannerAvailable())
        {
            adsManager.BannerHide();
        }
    }

    // EVENT HANDLERS

    private void AdLoadedHandler(object sender, System.EventArgs Args)
    {
        ShowBannerAd();
    }

    private void TryShowAdInterstitial()
    {
        // All conditions must hold: not a paying player, more than one fish or a current fish
        // whose Fid is not 1, DragonPoints at or above the ItemData threshold (threshold 100 with
        // 120 points passes), and enough login days.
        bool flagPlayerMatchesAdsCondition = !GameClass.Obj.FlagPayingPlayer &&
                                            (GameClass.Obj.GameData.FishList.Count > 1 ||
                                            GameClass.Obj.GameData.CurrentPondFish.Fid != 1) &&
                                            (GameClass.Obj.ItemData.ContainsKey("DragonPointsNeededToSeeInterstitials") &&
                                            GameClass.Obj.GameData.DragonPoints >= GameClass.Obj.ItemData["DragonPointsNeededToSeeInterstitials"].AsInt) &&
                                            GameClass.Obj.HaveEnoughLoginDaysPassedForInterstitialAds;

        // Because of short-circuiting, ShowOrRequestInterstitial is called only when the player
        // and timing checks pass, and the interval index advances only when it returns true.
        if (flagPlayerMatchesAdsCondition && GameClass.Obj.TimeToShowInterstitial() && AdsManager.Obj.ShowOrRequestInterstitial())
        {
            GameClass.Obj.TryIncrementInterstitialIntervalIndex();
        }
    }
}
