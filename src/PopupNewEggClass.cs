/*
 * Shows the popup for a newly laid egg, offering to add it to the egg list, hatch it now or
 * release it. Show loads GameData.NewEgg into the egg view when the popup opens. After that,
 * Update ticks the egg each frame and changes the hatch button from a pearl price to a plain label
 * once the hatch countdown drops below zero, which also sets _isEggReady. Adding, hatching and
 * releasing each clear GameData.NewEgg. The add and release messages are kept in _textRiserMessage
 * and shown on the pond screen once the popup is removed. The offspring diagram is filled and
 * shown after the fade-in and hidden on an outward transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using lib.locale;

public class PopupNewEggClass : PopupBaseClass
{
    /// <summary>
    /// The egg on display, taken from GameData.NewEgg in Show; Update does nothing while this is
    /// null.
    /// </summary>
    private EggDataClass _eggData;

    [SerializeField]
    private EggClass _egg = null;
    [SerializeField]
    private RipplingButtonClass _addToEggListButton = null;
    [SerializeField]
    private RipplingButtonClass _hatchNowButton = null;
    [SerializeField]
    private RipplingButtonClass _releaseEggButton = null;
    [SerializeField]
    private PossibleOffspringsDiagramClass _offspringsDiagram = null;

    [SerializeField]
    private Text _addToEggListText = null;
    [SerializeField]
    private Text _hatchNowButtonText = null;
    [SerializeField]
    private Text _releaseEggText = null;
    [SerializeField]
    private Image _pearlIcon = null;

    /// <summary>
    /// Set by the add and release paths, shown once by OnFadeOutComplete on removal, then cleared.
    /// </summary>
    private string _textRiserMessage;
    private string _hatchNowText;
    private string _hatchNowForText;
    /// <summary>
    /// True once the hatch countdown has gone below zero; ProcessHatchNow uses it to choose between
    /// a free hatch and a paid hatch.
    /// </summary>
    private bool _isEggReady;

    protected override void Initialise()
    {
        _title.text = Loc.T("Congratulations!\nYou have a new egg.", "IDS_NEW_EGG_TITLE");

        _addToEggListButton.RippleEndEvent = AddToEggListButtonHandler;
        _hatchNowButton.RippleEndEvent = HatchNowButtonHandler;
        _releaseEggButton.RippleEndEvent = ReleaseEggButtonHandler;

        _hatchNowForText = Loc.T("Hatch now for", "IDS_EGG_DETAIL_HATCH_NOW_FOR");
        _hatchNowText = Loc.T("Hatch now", "IDS_EGG_DETAIL_HATCH_NOW") + " ";
        _addToEggListText.text = Loc.T("Add to Egg list", "IDS_NEW_EGG_ADD_TO_EGG_LIST_BUTTON");
        _releaseEggText.text = Loc.T("Release Egg", "IDS_NEW_EGG_RELEASE_EGG_BUTTON");

        _buttonList.Add(_addToEggListButton);
        _buttonList.Add(_hatchNowButton);
        _buttonList.Add(_releaseEggButton);

        base.Initialise();

        // Hidden until OnFadeInComplete has given it the parent fish data.
        _offspringsDiagram.SetActive(false);
    }

    public override void Show()
    {
        // Captured before base.Show, so the egg is set up only when the popup was not already
        // active; calling Show on an open popup keeps the current egg and ready flag.
        bool wasActive = isActiveAndEnabled;
        base.Show();

        if (!wasActive)
        {
            _eggData = GameClass.Obj.GameData.NewEgg;

            _egg.Initialise(_eggData, EggClass.EggMode.INCUBATING);
            _egg.alpha = 1;

            // Re-enabled because Update hides the pearl icon once an egg on an earlier opening
            // became ready.
            if (!_pearlIcon.enabled)
            {
                _pearlIcon.enabled = true;
            }

            _isEggReady = false;

            // Called directly so the button text is correct before the first frame.
            Update();
        }
    }

    protected override void OnFadeInComplete()
    {
        base.OnFadeInComplete();

        PondClass.Obj.DestroyMatingWheelAndPositionPond();

        // Offspring tooltips
        _offspringsDiagram.SetParentData(_eggData.SVR_triggerFishData, _eggData.SVR_partnerData);
        _offspringsDiagram.SetActive(true);
    }

    protected override void OnFadeOutComplete(ScreenPanelBaseClass.Mode inMode)
    {
        if (inMode == ScreenPanelBaseClass.Mode.Remove)
        {
            // Cleared after display so the message appears only once.
            if (_textRiserMessage != null)
            {
                GameController.Obj.GetScreen<ScreenPondClass>().TextRiser.Display(_textRiserMessage);
                _textRiserMessage = null;
            }

            GameClass.Obj.CheckCanAskForPlayerFeedback();
        }

        base.OnFadeOutComplete(inMode);
    }

    /// <summary>
    /// Unity calls this every frame. While time remains, the label is rebuilt with the current cost
    /// (cost 5 gives "Hatch now for 5 "). Once the time is below zero, the switch to "Hatch now"
    /// runs once, guarded by _isEggReady.
    /// </summary>
    private void Update()
    {
        if (_eggData != null)
        {
            _egg.FrameUpdate();

            if (_eggData.ClientSecondsRemainingUntilHatch < 0)
            {
                if (!_isEggReady)
                {
                    _hatchNowButtonText.text = _hatchNowText;
                    _pearlIcon.enabled = false;
                    _isEggReady = true;
                }
            }
            else
            {
                // Refresh
                _hatchNowButtonText.text = _hatchNowForText + " " + _eggData.HatchNowCost + " ";
            }
        }
    }

    public void AddToEggListButtonHandler()
    {
        GameDataClass gameData = GameClass.Obj.GameData;

        // The list holds at most 8 eggs. Adding the 8th egg (7 before, 8 after) opens the alert
        // offering the egg list or the pond, and any earlier add shows a message and closes the
        // popup.
        if (gameData.EggList.Count < 8)
        {
            gameData.AddEggToList(_eggData);
            gameData.NewEgg = null;

            // The pond's egg reference is dropped because the egg now lives in the egg list.
            PondClass.Obj.Egg = null;

            if (gameData.EggList.Count == 8)
            {
                AlertManager.ShowAlertYesNo(
                    Loc.T("Your egg has been added to the egg list. Your egg list is now full. You will not be able to add more eggs until you hatch or release some. Do you want to go to the egg list now?", "IDS_EGG_LIST_FULL_GOTO_LIST_MESSAGE"),
                    Loc.T("STOP", "IDS_EGG_LIST_FULL_GOTO_LIST_TITLE"),
                    AlertClass.Type.ALERT_INFO,
					GotoEggListButtonHandler,
					GotoPondButtonHandler);
            }
            else
            {
                _textRiserMessage = Loc.T("Your egg has been added to the egg list.", "IDS_NEW_EGG_ADDED_TO_LIST_MESSAGE");
                StartHide();

                PondClass.Obj.Header.Show(false);
            }          
        }
        else
        {
            AlertManager.ShowAlertOk(
                Loc.T("You have no more slots in the egg list", "IDS_NEW_EGG_NO_MORE_EGG_SLOTS_MESSAGE"),
                Loc.T("STOP", "IDS_EGG_LIST_FULL_GOTO_LIST_TITLE"), 
                AlertClass.Type.ALERT_STOP);
        }
    }

	private void GotoEggListButtonHandler()
	{
		GameController.Obj.screenNavigator.Push(typeof(ScreenEggsClass));
	}

	private void GotoPondButtonHandler()
	{
		StartHide();
		PondClass.Obj.Header.Show(false);
	}

    private void HatchNowButtonHandler()
    {
        int cost = _eggData.HatchNowCost;
        // A cost of 1 uses the singular text; any other cost is passed to the plural string as an
        // argument.
        string amountText = (cost == 1) ? Loc.T("1 pearl", "IDS_ONE_PEARL") : Loc.T(cost + " pearls", "IDS_MANY_PEARLS", cost.ToString());

        string message = Loc.T("Hatch now for", "IDS_EGG_DETAIL_HATCH_NOW_FOR") + " " + amountText;
        AlertManager.ShowAlertYesNo(
            message,
            Loc.T("Confirmation", "IDS_CONFIRMATION"),
            AlertClass.Type.ALERT_INFO, ProcessHatchNow);
    }

    private void ProcessHatchNow()
    {
        // Without a network connection, only the alert is shown and nothing changes.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert(null);
            return;
        }

        GameDataClass gameData = GameClass.Obj.GameData;

        if (_isEggReady)
        {
            // A free hatch needs an empty fish slot; otherwise a slot purchase is offered and the
            // popup stays open.
            if (gameData.FishSlotCount > gameData.FishList.Count)
            {
                PondSessionClass session = GameClass.Obj.GameData.CurrentSession;
                // Queues a "HATCH|" action with the egg id on guaranteed delivery, then runs the
                // communications tick directly.
                session.AddAction("HATCH|" + _eggData.Egid);
                session.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
                GameClass.Obj.CommunicationsTickHandler();

                TidyUpAndGoToPond();
            }
            else
            {
                GameShopClass.AskBuyFishSlot();
            }
        }
        else
        {
			// An egg that is not ready yet is paid for through BuyHatchNow, and the popup carries
			// on only if that returns true.
			bool hatchNowForPearlResult = GameShopClass.BuyHatchNow (gameData.NewEgg);
			if (hatchNowForPearlResult)
			{
				TidyUpAndGoToPond();
			}
        }
    }

    private void TidyUpAndGoToPond()
    {
        GameDataClass gameData = GameClass.Obj.GameData;
        // The pond egg must be initialised from NewEgg before NewEgg is cleared on the next line.
        PondClass.Obj.Egg.Initialise(gameData.NewEgg, EggClass.EggMode.HATCH_TO_FISH);
        gameData.NewEgg = null;
        StartHide();
        PondClass.Obj.Egg.LaunchNewEgg(PondClass.Obj);
    }

    public void ReleaseEggButtonHandler()
    {
        // Passing null for the no choice means declining leaves everything as it is.
        AlertManager.ShowAlertYesNo(
            Loc.T("This egg will be permanently removed. Do you want to release egg?", "IDS_NEW_EGG_CONFIRM_RELEASE_EGG_MESSAGE"),
            null,
            AlertClass.Type.ALERT_WARNING, 
            YesReleaseEggButtonHandler, 
            null);
    }

    private void YesReleaseEggButtonHandler()
    {
        AudioClass.Play("Zen_UI_Trash");

        // Server removal
        GameClass.Obj.GameData.CurrentSession.AddAction("NUKE_EGG|" + _egg.Id);
        GameClass.Obj.GameData.NewEgg = null;

        PondClass.Obj.Egg = null;

        _textRiserMessage = Loc.T("Your egg has been released.", "IDS_NEW_EGG_EGG_RELEASED_MESSAGE");
        StartHide();
        PondClass.Obj.Header.Show(false);
    }

    public override void StartTransition(ScreenNavigator.Direction inDirection, ScreenPanelBaseClass.Mode inMode, ref ScreenNavigator.OnTransitionUpdate outUpdateCallback, ref ScreenNavigator.OnTransitionComplete outCompleteCallback)
    {
        base.StartTransition(inDirection, inMode, ref outUpdateCallback, ref outCompleteCallback);

        // The offspring diagram is hidden as soon as an outward transition begins.
        if (inDirection == ScreenNavigator.Direction.Out)
        {
            _offspringsDiagram.SetActive(false);
        }
    }
}
