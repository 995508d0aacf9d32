/*
 * Renders one inbox row and drives its accept and reject actions. RunTimeReset reads the row's
 * InboxItemClass from Data and picks a setup path by sender (none, the reserved uid LSG, or a
 * friend). Each path fills the sender label and picture, then builds either a koi preview or a
 * reward icon. Accepting adds a CLAIM_INBOX_ITEM session action, sends it through the
 * communications tick and waits on the returned queued message; either the server response or the
 * waiting alert's timeout then removes the row. Rejecting records a NUKE_INBOX_ITEM action and
 * removes the row at once. _serverMessage holds the pending claim between AcceptItemHandler and
 * whichever handler runs first.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ListItemInboxItemClass : ListItemFishBaseClass
{
    [SerializeField] protected Text _senderNameLabel;
    [SerializeField] protected Text _descriptionText;
    [SerializeField] protected Image _senderImage;
    [SerializeField] protected Image _inboxNonFishRewardImage;
    [SerializeField] protected Text _inboxNonFishRewardCount;
    [SerializeField] protected Button _deleteButton;
    [SerializeField] protected Button _acceptButton;
    [SerializeField] protected GameObject _fishGlow;

    /// <summary>
    /// Static, so the pond data lookup in Initialise runs once and every row shares the value; -1
    /// marks it as not yet read.
    /// </summary>
    private static int _firstCollectorsSkinIndex = -1;

    /// <summary>
    /// Queued message of the claim in flight. It is set in AcceptItemHandler and cleared by the
    /// complete or timeout handler, so the handler that runs second no longer acts on it.
    /// </summary>
    private QueuedServerMessageClass _serverMessage;

    public override void Initialise()
    {
        base.Initialise();

        if (_firstCollectorsSkinIndex == -1)
        {
            _firstCollectorsSkinIndex = GameClass.Obj.PondData["firstCollectorsSkinIndex"].AsInt;
        }

        _acceptButton.GetComponentInChildren<Text>().text = lib.locale.Loc.T("Accept", "IDS_INBOX_ITEM_ACCEPT");
        // AddListener adds to whatever the button already has, so each call to Initialise adds
        // another copy of the shared click handler.
        _acceptButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
    }

    public override void RunTimeReset()
    {
        // Rows with no data or no inbox item keep whatever they showed before.
        ListItemDataInboxItemClass data = Data as ListItemDataInboxItemClass;
        if (data != null && data.InboxItem != null)
        {
            InboxItemClass inboxItem = data.InboxItem;
            bool isFishItem = inboxItem.Type == InboxItemClass.ItemType.fish;

            // Fish items show the koi, glow and delete button, while other types show the reward
            // icon and count instead, so only fish can be rejected from the row.
            _uiKoi.gameObject.SetActive(isFishItem);
            _fishGlow.SetActive(isFishItem);
            _deleteButton.gameObject.SetActive(isFishItem);
            _inboxNonFishRewardImage.gameObject.SetActive(!isFishItem);
            _inboxNonFishRewardCount.gameObject.SetActive(!isFishItem);

            // A null or empty sender means a purchased item, the uid LSG picks the branded setup,
            // and any other uid is treated as a friend.
            if (string.IsNullOrEmpty(inboxItem.SenderUid))
            {
                SetupUIFromNoSender(inboxItem);
            }
            else if (inboxItem.SenderUid == "LSG")
            {
                SetupUIFromZalviVo(inboxItem);
            }
            else
            {
                SetupUIFromFriends(inboxItem);
            }
        }
    }

    protected void SetupUIFromNoSender(InboxItemClass inInboxItem)
    {
        // Purchased items always use the fixed branded icon and hide the sender name.
        _senderImage.sprite = AssetBundleManager.LoadSprite("zkassets", "icon-zalvivo");
        _senderNameLabel.gameObject.SetActive(false);

        if (inInboxItem.Type == InboxItemClass.ItemType.fish)
        {
            // The trailing space is part of the description text.
            _descriptionText.text = lib.locale.Loc.T("Your purchased Koi", "IDS_INBOX_ITEM_YOUR_PURCHASED_KOI") + " ";
            CreateFishFromGenetics(inInboxItem.Genetics);
        }
        else
        {
            SetupNonFishInboxItem(inInboxItem);
        }
    }

    protected void SetupUIFromFriends(InboxItemClass inInboxItem)
    {
        _descriptionText.text = lib.locale.Loc.T("has sent you a koi", "IDS_INBOX_ITEM_SENT_YOU_A_KOI") + "  ";
        _senderNameLabel.gameObject.SetActive(true);

        // The sender is looked up in this order: game data friends, then the Facebook friend list
        // by SenderFbid, then a generic label with the default picture. For example, a sender
        // missing from game data whose SenderFbid sits at index 3 of FriendsPlatformUids takes its
        // name and picture from FriendsSocialDataList[3].
        UserProfileClass profile = inInboxItem != null ? GameClass.Obj.GameData.GetFriend(inInboxItem.SenderUid) : null;
        if (profile != null)
        {
            _senderNameLabel.text = string.IsNullOrEmpty(profile.Name) ? lib.locale.Loc.T("A friend", "IDS_A_FRIEND") : profile.Name;
            LoadAndSetImage(_senderImage, profile.PictureUrl);
        }
        else
        {
            FacebookClass fbObj = FacebookClass.Obj;
            int fbIndex = fbObj == null || inInboxItem == null ? -1 : fbObj.FriendsPlatformUids.IndexOf(inInboxItem.SenderFbid);
            UserProfileClass sender = fbIndex == -1 ? null : fbObj.FriendsSocialDataList[fbIndex];
            if (sender != null)
            {
                _senderNameLabel.text = sender.Name;
                LoadAndSetImage(_senderImage, sender.PictureUrl);
            }
            else
            {
                _senderNameLabel.text = lib.locale.Loc.T("A friend", "IDS_A_FRIEND");
                LoadAndSetImage(_senderImage, null);
            }
        }
        // This path has no non-fish branch, so a koi is built from the item's genetics whatever
        // its type.
        CreateFishFromGenetics(inInboxItem.Genetics);
    }

    protected void SetupUIFromZalviVo(InboxItemClass inInboxItem)
    {
        _senderNameLabel.text = "ZalviVo Games";
        _senderNameLabel.gameObject.SetActive(true);
        _senderImage.sprite = AssetBundleManager.LoadSprite("zkassets", "icon-zalvivo");

        if (inInboxItem.Type == InboxItemClass.ItemType.fish)
        {
            // Skin indices from the first collector's index on get the collector wording. With
            // firstCollectorsSkinIndex 40, skin 40 reads as a special collector's koi, while skin
            // 39 shows the genetics' default name.
            if (inInboxItem.Genetics.SkinPatternIndex >= _firstCollectorsSkinIndex)
            {
                _descriptionText.text = lib.locale.Loc.T("Special collector's koi!", "IDS_INBOX_ITEM_SPECIAL_COLLECTORS_KOI") + " ";
            }
            else
            {
                _descriptionText.text = inInboxItem.Genetics.DisplayDefaultName + " ";
            }

            // The preview is rebuilt from only the skin pattern and the two colour indices, so no
            // other genetic field of the gift affects what is shown.
            GeneticsClass modifiedGenetics = new GeneticsClass();
            modifiedGenetics.InitialiseFromSkin(inInboxItem.Genetics.SkinPatternIndex, inInboxItem.Genetics.ColourBaseIndex, inInboxItem.Genetics.ColourSpotIndex);
            CreateFishFromGenetics(modifiedGenetics);
        }
        else
        {
            SetupNonFishInboxItem(inInboxItem);
        }
    }

    protected void LoadAndSetImage(Image inImage, string inImageUrl)
    {
        const string spriteSheetName = "profileImgDefault";

        //DEFAULT PROFILE ICON 
        Sprite defaultProfileImage = AssetBundleManager.LoadSprite("zkassets", spriteSheetName);
        // The default picture is set first, so it stays visible if the URL is null or empty or the
        // download fails.
        inImage.sprite = defaultProfileImage;

        if (!string.IsNullOrEmpty(inImageUrl))
        {
            StartCoroutine(LoadProfilePic(inImage, inImageUrl));
        }
    }

    /// <summary>
    /// Downloads the texture and swaps it in as a sprite covering the whole texture with a centred
    /// pivot. On a request error it only logs, leaving the default sprite. The coroutine runs on
    /// this component, so StopAllCoroutines in OnDisable stops it.
    /// </summary>
    private IEnumerator LoadProfilePic(Image inImage, string inUrl)
    {
        UnityWebRequest www = UnityWebRequest.GetTexture(inUrl);
        yield return www.Send();

        if (www.isError)
        {
            Debug.Log(www.error);
        }
        else
        {
            DownloadHandlerTexture downloadTexture = www.downloadHandler as DownloadHandlerTexture;
            if (downloadTexture != null)
            {
                Texture2D fbProfileImage = downloadTexture.texture;
                inImage.sprite = Sprite.Create(fbProfileImage, new Rect(0f, 0f, fbProfileImage.width, fbProfileImage.height), new Vector2(0.5f, 0.5f));
            }
        }
        www.Dispose();
    }

    private void SetupNonFishInboxItem(InboxItemClass inInboxItem)
    {
        // The description always says beta rewards. Only pearls and essence get an icon, and the
        // count is written only when Value is positive: Value 50 shows +50, while 0 leaves the
        // count text unchanged.
        _descriptionText.text = lib.locale.Loc.T("Your beta rewards", "IDS_INBOX_BETA_REWARDS");

        string sprite = null;

        switch (inInboxItem.Type)
        {
            case InboxItemClass.ItemType.pearls:
                sprite = "reward-pearls";
                break;
            case InboxItemClass.ItemType.essence:
                sprite = "reward-essence";
                break;
        }

        if (sprite != null)
        {
            _inboxNonFishRewardImage.sprite = AssetBundleManager.LoadSprite("zkassets", sprite);

            if (inInboxItem.Value > 0)
            {
                _inboxNonFishRewardCount.text = "+" + inInboxItem.Value;
            }
        }
    }

    protected override void OnDisable()
    {
        if (enabled)
        {
            StopAllCoroutines();
        }

        base.OnDisable();
    }

    public void DeleteItemHandler()
    {
        // Removal happens only after the player confirms; declining does nothing.
        AlertManager.ShowAlertYesNo(lib.locale.Loc.T("This koi will be permanently removed from your inbox. Do you want to remove this koi?", "IDS_GIFT_CONFIRM_REMOVE_KOI_MESSAGE"), null, AlertClass.Type.ALERT_WARNING, YesRejectKoiButtonHandler);
    }

    private void YesRejectKoiButtonHandler()
    {
        ListItemDataInboxItemClass data = Data as ListItemDataInboxItemClass;
        if (data != null && data.InboxItem != null)
        {
            InboxItemClass inboxItem = data.InboxItem;

            // The action string uses the item's string form. The session refuses the same string
            // twice, so a second reject of the same item reports an error and leaves the row in
            // place.
            string sessionActionString = "NUKE_INBOX_ITEM|" + inboxItem;
            if (GameClass.Obj.GameData.CurrentSession.IsActionAlreadyAdded(sessionActionString))
            {
                GameClass.HandleError("YesRejectKoiButtonHandler::ListItemInboxItemClass, Duplicate message in current session: " + sessionActionString, true);
            }
            else
            {
                // track the act of rejecting gifts, server has no concept of inbox or acceptance explicitly
                // server only accepts gifts to put in inbox (DEC_GIFT_CREDIT) or request to apply them to the pond (CLAIM_GIFT)
                GameClass.Obj.GameData.CurrentSession.AddAction(sessionActionString);

                // Removes the item from game data, then from the list component on the parent,
                // then destroys the row. The parent must carry a ListCollectionBaseClass.
                GameClass.Obj.GameData.Inbox.RemoveItem(data.InboxItem);
                ListCollectionBaseClass listComponent = transform.parent.GetComponent<ListCollectionBaseClass>();
                listComponent.RemoveItem(this);
                Destroy(gameObject);
            }

            // Runs on both branches, so the inbox counter is refreshed even after a duplicate.
            UpdateInboxCount();
        }
    }

    public void AcceptItemHandler()
    {
        // When offline, the handler stops here with an alert, and no session action is added.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert();
            return;
        }

        ListItemDataInboxItemClass data = Data as ListItemDataInboxItemClass;
        if (data != null && data.InboxItem != null)
        {
            GameDataClass gameData = GameClass.Obj.GameData;
            InboxItemClass inboxItem = data.InboxItem;

            bool doRequest = true;
            // A fish claim needs a free slot, counting owned koi plus pending inbox claims. With 8
            // koi, 2 pending and 10 slots, 8 + 2 >= 10 blocks the claim and offers a slot purchase
            // instead. Non-fish rewards skip this check.
            if (inboxItem.Type == InboxItemClass.ItemType.fish && (gameData.FishList.Count + gameData.Inbox.PendingCount) >= gameData.FishSlotCount)
            {
                doRequest = false;
                GameShopClass.AskBuyFishSlot();
            }

            if (doRequest)
            {
                // Marks the item as awaiting the server before the action is sent.
                data.InboxItem.PendingResponse = true;

                PondSessionClass currentSession = gameData.CurrentSession;
                currentSession.AddAction("CLAIM_INBOX_ITEM|" + inboxItem);
                // Guaranteed delivery is set on the session before the tick sends it.
                currentSession.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;

                // When the tick returns null, no waiting alert or response handler is attached,
                // and the item stays marked pending.
                _serverMessage = GameClass.Obj.CommunicationsTickHandler();
                if (_serverMessage != null)
                {
                    AlertManager.ShowWaitingForServerAlert(null, OnClaimTimeoutHandler);
                    // The timeout handler unsubscribes this response handler, so a reply arriving
                    // after a timeout no longer reaches this row.
                    _serverMessage.ServerResponseForQueuedMessage += OnClaimCompleteHandler;
                }
            }
        }
    }

    private void OnClaimTimeoutHandler()
    {
        if (_serverMessage != null)
        {
            _serverMessage.ServerResponseForQueuedMessage -= OnClaimCompleteHandler;
            _serverMessage = null;
        }

        // On timeout the game is prepared for a reset, and the player is asked to refresh back to
        // the last saved state. The row is removed right away rather than after the alert.
        GameClass.PrepareForGameReset();

        AlertManager.ShowAlertOk(
            lib.locale.Loc.T("Tap 'ok' to refresh your game and take you back to the last saved state.", "IDS_REFRESH_GAME_MESSAGE"),
            lib.locale.Loc.T("Connection failed", "IDS_CONNECTION_FAILED"),
            AlertClass.Type.ALERT_INFO,
            GameClass.Obj.RequestGameRefresh);

        DestroyListItem();
    }

    private void OnClaimCompleteHandler(object sender, EventArgs e)
    {
        // Unhooks itself first, so the message runs this handler only once.
        _serverMessage.ServerResponseForQueuedMessage -= OnClaimCompleteHandler;
        _serverMessage = null;

        ListItemDataInboxItemClass data = (ListItemDataInboxItemClass)Data;
        InboxItemClass inboxItem = data.InboxItem;

        if (inboxItem.Type == InboxItemClass.ItemType.fish)
        {
            // If the rewards popup is on top, the stack beneath it is rewritten to main menu then
            // koi slots, so closing the popup lands on the koi list. Otherwise the player is asked
            // whether to open the koi list now.
            if (GameController.Obj.screenNavigator.activeScreen.GetType() == typeof(PopupRewardsClass))
            {
                GameController.Obj.screenNavigator.RewriteStack(new Type[]
                {
                    typeof(ScreenMainMenuClass),
                    typeof(ScreenFishSlotsClass),
                    typeof(PopupRewardsClass),
                });
            }
            else
            {


                AlertManager.ShowAlertYesNo(
                    lib.locale.Loc.T("Your new koi will added to your koi list. \nDo you want to see your koi list now?", "IDS_GIFT_ACCEPTED_MESSAGE"),
                    null,
                    AlertClass.Type.ALERT_SUCCESS, () =>
                {
                    // Pushes the koi list, then rewrites the stack so that back from it leads to
                    // the main menu.
                    GameController.Obj.screenNavigator.Push(typeof(ScreenFishSlotsClass));
                    GameController.Obj.screenNavigator.RewriteStack(new Type[] { typeof(ScreenMainMenuClass), typeof(ScreenFishSlotsClass) });
                });
            }
        }
        else
        {
            string rewardText = null;
            // Only essence and pearls get a congratulation text; other non-fish types show no
            // alert. Pearls use the singular word when Value is 1 or less, for example 1 pearl but
            // 5 pearls.
            if (inboxItem.Type == InboxItemClass.ItemType.essence)
            {
                rewardText = lib.locale.Loc.T(inboxItem.Value + " essence", "IDS_ESSENCE_PRICE", inboxItem.Value.ToString());
            }
            else if (inboxItem.Type == InboxItemClass.ItemType.pearls)
            {
                int count = inboxItem.Value;
                rewardText = count + " " + (count > 1 ? lib.locale.Loc.T("pearls", "IDS_PEARLS_MANY") : lib.locale.Loc.T("pearl", "IDS_PEARL_ONE"));
            }

            if (rewardText != null)
            {
                AlertManager.ShowAlertOk(lib.locale.Loc.T("You have been rewarded", "IDS_CLAIMED_REWARDS_DESCRIPTION") + " " + rewardText + ".", lib.locale.Loc.T("Congratulations!", "IDS_CONGRATULATIONS_LABEL"));
            }
        }

        // Runs on every path, after any alert has been opened.
        DestroyListItem();
    }

    private void DestroyListItem()
    {
        // Unity's overloaded comparison makes this false once the component has been destroyed. A
        // row destroyed before the reply arrives therefore reports an error instead of touching
        // its transform.
        if (this != null)
        {
            if (transform != null && transform.parent != null)
            {
                ListCollectionBaseClass listComponent = transform.parent.GetComponent<ListCollectionBaseClass>();
                if (listComponent != null)
                {
                    listComponent.RemoveItem(this);
                    Destroy(gameObject);
                    // The counter is refreshed only after the row has left the list.
                    UpdateInboxCount();
                }
                else
                {
                    GameClass.HandleError("[ListItemInboxItemClass.DestroyListItem] Missing ListCollectionBaseClass in parent");
                }
            }
            else
            {
                GameClass.HandleError("[ListItemInboxItemClass.DestroyListItem] unexpected null reference, transform null?" + (transform == null));
            }
        }
        else
        {
            GameClass.HandleError("[ListItemInboxItemClass.DestroyListItem] unexpected null reference, 'this' was null.");
        }
    }

    private void UpdateInboxCount()
    {
        // The count is updated only when the inbox screen exists.
        ScreenInboxClass inboxScreen = GameController.Obj.GetScreen<ScreenInboxClass>();

        if (inboxScreen != null) { inboxScreen.UpdateInboxCount(); }
    }

    public override void FadeIn()
    {
        base.FadeIn();

        if (_senderNameLabel != null)
        {
            // Shortens the sender name with an ellipsis so that it fits its label.
            _senderNameLabel.TruncateTextToAccomodateLengthWithFiller("...");
        }
    }
}
