/*
 * Drives one shop list row for a pond decoration. From the row's JSON data it picks a lock status,
 * then fills in the name, sprites, counts, cost and lock text to match, and fades the row to full
 * or half alpha. Tapping the row either opens the pond screen at that decoration or, for an
 * unowned claimable decoration, asks GameClass for a claim check. The result is forwarded to a
 * static delegate that every pending row subscribed to in RunTimeReset, so one answer updates all
 * of them. Rejected indices go into a static list shared by every row.
 */
using lib.locale;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemDecorationClass : ListItemBaseClass
{
	/// <summary>
	/// Signature of the static claim-result broadcast that pending rows subscribe to.
	/// </summary>
	private delegate void ClaimResultReceivedHandler(GameClass.CheckZenKoiOneDataResult inResult);

	[SerializeField]
	private EasyMonoBehaviour _buttonGlow;

	[SerializeField]
	private Image[] _decorationImages;

	[SerializeField]
	private Text _decorationNameText;

	[SerializeField]
	private Text _placedOrLockedText;

	[SerializeField]
	private Text _ownedCountText;

	[SerializeField]
	private Text _costText;

	[SerializeField]
	private Image _costType;

	[SerializeField]
	private Image _lockImage;

	/// <summary>
	/// Found or added in Initialise; FadeIn and SetToNonInteractable null-check it before toggling
	/// interactable.
	/// </summary>
	private CanvasGroup _decoCanvasGroup;

	/// <summary>
	/// Copied from the row data's Glow in RunTimeReset and applied to the glow object on each
	/// FadeIn.
	/// </summary>
	public bool _glow;

	/// <summary>
	/// Static, so a result received by one row reaches every subscribed row; rows unsubscribe in
	/// RunTimeReset and OnDisable so a row is not left subscribed twice or while disabled.
	/// </summary>
	private static ClaimResultReceivedHandler OnReceivedClaimResult;

	private const float INTERACTABLE_ALPHA_VALUE = 1f;

	private const float NON_INTERACTABLE_ALPHA_VALUE = 0.5f;

	private readonly Color REQUIRED_TEXT_COLOR = new Color32(58, 60, 111, byte.MaxValue);

	/// <summary>
	/// Decoration indices whose claim was rejected, shared across all rows and not cleared here, so
	/// GetLockStatus reports CLAIM_REJECTED for them on every later check.
	/// </summary>
	private static readonly List<int> _rejectedClaimTids = new List<int>();

	/// <summary>
	/// FadeIn keeps UNLOCKED and PENDING_CLAIMABLE_CHECK rows interactable and dims the other two.
	/// </summary>
	private enum ListItemDecoLockStatus
	{
		UNLOCKED,
		LOCKED_BY_DRAGON_PATTERN,
		PENDING_CLAIMABLE_CHECK,
		CLAIM_REJECTED
	}

	public override void Initialise()
	{
		// A CanvasGroup is added when the object lacks one, so interactable can be toggled later.
		_decoCanvasGroup = GetComponent<CanvasGroup>();
		if (_decoCanvasGroup == null)
		{
			_decoCanvasGroup = base.gameObject.AddComponent<CanvasGroup>();
		}
		base.Initialise();
		// Selection runs when the ripple animation ends, not on the press itself.
		GetComponent<RipplingButtonClass>().RippleEndEvent = DecorationSelectedHandler;
	}

	private void DecorationSelectedHandler()
	{
		ListItemDataDecorationClass listItemDataDecorationClass = (ListItemDataDecorationClass)Data;
		int decorationIndex = listItemDataDecorationClass.JsonData["index"].AsInt;
		// A pending claim does not open the pond; the index is sent for a check whose result
		// arrives in CheckZenKoiOneDataCompleteCallback.
		if (GetLockStatus() == ListItemDecoLockStatus.PENDING_CLAIMABLE_CHECK)
		{
			GameClass.Obj.CheckZenKoiOneData(decorationIndex, CheckZenKoiOneDataCompleteCallback);
			return;
		}
		bool canOpenPond = true;
		if (ZenPondDecorationManagerClass.GetDecoType(listItemDataDecorationClass.JsonData) == ZPDecoType.NON_PURCHASABLE)
		{
			int placedCount = 0;
			int ownedCount = 0;
			GameClass.Obj.GameData.DecorationsPlaced.TryGetValue(decorationIndex, out placedCount);
			GameClass.Obj.GameData.DecorationsOwned.TryGetValue(decorationIndex, out ownedCount);
			// A non-purchasable item with no spare copy can't be placed again, so an alert
			// replaces the pond screen; e.g. owned 1 and placed 1 blocks, while owned 2 and placed
			// 1 opens.
			if (ownedCount <= placedCount)
			{
				AlertManager.ShowAlertOk(Loc.T("This is a non-purchasable decoration.\nYou cannot buy more.", "IDS_CANNOT_BUY_MORE"), Loc.T("Non-purchasable decoration", "IDS_NON_PURCHASABLE_DECORATION"), AlertClass.Type.ALERT_STOP);
				canOpenPond = false;
			}
		}
		if (canOpenPond)
		{
			ScreenZenPondClass screen = GameController.Obj.GetScreen<ScreenZenPondClass>();
			// Removing the pond screen before pushing it keeps a single copy in the stack, on top.
			if (GameController.Obj.screenNavigator.IsInStack(screen))
			{
				GameController.Obj.screenNavigator.Remove(screen);
			}
			screen.SetContext(null, decorationIndex, null, null);
			GameController.Obj.screenNavigator.PushScreen(screen);
			ScreenShopClass shopScreen = GameController.Obj.screenNavigator.GetScreen<ScreenShopClass>();
			// When the shop is not in the stack, the stack is rewritten to main menu then pond, so
			// going back leads to the main menu.
			if (!GameController.Obj.screenNavigator.IsInStack(shopScreen))
			{
				GameController.Obj.screenNavigator.RewriteStack(typeof(ScreenMainMenuClass), typeof(ScreenZenPondClass));
			}
		}
	}

	private void CheckZenKoiOneDataCompleteCallback(GameClass.CheckZenKoiOneDataResult inResult)
	{
		// The no-matching-account alert is shown once here, before the result fans out to the
		// subscribed rows.
		if (inResult.Status == GameClass.CheckZenKoiOneDataResult.ResultStatus.OK_NO_ACCOUNT_MATCHING_IDS)
		{
			AlertManager.ShowAlertOk(Loc.T("We did not find any matching games from the original Zen Koi", "IDS_NO_MATCHING_ACCOUNT_BODY"), Loc.T("No Games Found", "IDS_RESTORE_POPUP_NO_GAMES"), AlertClass.Type.ALERT_INFO);
		}
		if (OnReceivedClaimResult != null)
		{
			OnReceivedClaimResult(inResult);
		}
	}

	private void ClaimReceivedHandler(GameClass.CheckZenKoiOneDataResult inResult)
	{
		// Starts as rejected, so any status other than OK, or an OK that doesn't list this index
		// as claimable, ends in rejection.
		bool isRejected = true;
		ListItemDataDecorationClass listItemDataDecorationClass = (ListItemDataDecorationClass)Data;
		JSONNode jsonData = listItemDataDecorationClass.JsonData;
		int decorationIndex = jsonData["index"].AsInt;
		if (inResult.Status == GameClass.CheckZenKoiOneDataResult.ResultStatus.OK)
		{
			// Only the row the player tapped shows the unlock popup or the no-award alert; other
			// waiting rows only check whether their own index is claimable.
			if (decorationIndex == inResult.TidPlayerTriedToClaim.Value)
			{
				if (inResult.ClaimableTids.Contains(decorationIndex))
				{
					// The row is redrawn and its status re-evaluated before the unlock popup is
					// set up.
					RunTimeReset();
					PopupUnlockMyPond screen = GameController.Obj.GetScreen<PopupUnlockMyPond>();
					if (screen.TrySetupForUnlockDecoration(decorationIndex))
					{
						screen.Show();
					}
					isRejected = false;
				}
				else
				{
					AlertManager.ShowAlertOk(Loc.T("It seems like you have not achieved the required award in the original Zen Koi.", "IDS_NO_AWARD_FOUND_BODY"), Loc.T("No award found", "IDS_NO_AWARD_FOUND_HEADER"), AlertClass.Type.ALERT_INFO);
				}
			}
			else if (inResult.ClaimableTids.Contains(decorationIndex))
			{
				isRejected = false;
			}
		}
		// A rejected row is dimmed at once, with no fade, and its index is recorded (once) so
		// later redraws show CLAIM_REJECTED.
		if (isRejected)
		{
			SetToNonInteractable();
			if (!_rejectedClaimTids.Contains(decorationIndex))
			{
				_rejectedClaimTids.Add(decorationIndex);
			}
		}
	}

	/// <summary>
	/// The claimable check runs after the pattern check and overrides it: an unowned
	/// non-purchasable item with claimableDescIDS is PENDING_CLAIMABLE_CHECK or CLAIM_REJECTED even
	/// when its pattern is missing. A DragonCollection count of 0 for patternUnlockID gives
	/// LOCKED_BY_DRAGON_PATTERN.
	/// </summary>
	private ListItemDecoLockStatus GetLockStatus()
	{
		ListItemDataDecorationClass listItemDataDecorationClass = (ListItemDataDecorationClass)Data;
		JSONNode jsonData = listItemDataDecorationClass.JsonData;
		int decorationIndex = jsonData["index"].AsInt;
		ListItemDecoLockStatus result = ListItemDecoLockStatus.UNLOCKED;
		int patternUnlockId = -1;
		if (jsonData.ContainsKey("patternUnlockID"))
		{
			patternUnlockId = jsonData["patternUnlockID"].AsInt;
			if (GameClass.Obj.GameData.DragonCollection[patternUnlockId] == 0)
			{
				result = ListItemDecoLockStatus.LOCKED_BY_DRAGON_PATTERN;
			}
		}
		if (ZenPondDecorationManagerClass.GetDecoType(jsonData) == ZPDecoType.NON_PURCHASABLE && jsonData.ContainsKey("claimableDescIDS"))
		{
			int ownedCount = 0;
			GameClass.Obj.GameData.DecorationsOwned.TryGetValue(decorationIndex, out ownedCount);
			if (ownedCount <= 0)
			{
				result = ((!_rejectedClaimTids.Contains(decorationIndex)) ? ListItemDecoLockStatus.PENDING_CLAIMABLE_CHECK : ListItemDecoLockStatus.CLAIM_REJECTED);
			}
		}
		return result;
	}

	public override void RunTimeReset()
	{
		// Without data nothing is redrawn and the subscription is left as it is.
		if (Data != null)
		{
			// Unsubscribing first keeps a row reset while pending from holding two subscriptions;
			// the pending case below adds it back.
			OnReceivedClaimResult -= ClaimReceivedHandler;
			ListItemDataDecorationClass listItemDataDecorationClass = (ListItemDataDecorationClass)Data;
			_glow = listItemDataDecorationClass.Glow;
			JSONNode jsonData = listItemDataDecorationClass.JsonData;
			string prefabName = jsonData["prefab"].Value;
			_decorationNameText.text = Loc.T(jsonData["name"].Value, jsonData["ids"].Value);
			Sprite[] sprites = ZenPondDecorationManagerClass.GetSprites(prefabName);
			// Three image slots are filled from the sprite array; a null sprite hides its slot.
			for (int i = 0; i < 3; i++)
			{
				bool hasSprite = sprites[i] != null;
				_decorationImages[i].gameObject.SetActive(hasSprite);
				if (hasSprite)
				{
					_decorationImages[i].sprite = sprites[i];
				}
			}
			int decorationIndex = jsonData["index"].AsInt;
			ListItemDecoLockStatus lockStatus = GetLockStatus();
			switch (lockStatus)
			{
			case ListItemDecoLockStatus.UNLOCKED:
				_lockImage.sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", "task-arrow");
				_lockImage.gameObject.SetActive(true);
				_placedOrLockedText.color = Color.white;
				GameDataClass gameData = GameClass.Obj.GameData;
				int placedCount = 0;
				int ownedCount = 0;
				gameData.DecorationsPlaced.TryGetValue(decorationIndex, out placedCount);
				gameData.DecorationsOwned.TryGetValue(decorationIndex, out ownedCount);
				// Spare copies are owned minus placed; e.g. owned 3 and placed 1 shows 2, and the
				// cost is shown only when none are spare.
				int spareCount = ownedCount - placedCount;
				_ownedCountText.transform.parent.gameObject.SetActive(true);
				_ownedCountText.text = spareCount.ToString();
				if (spareCount == 0)
				{
					_costText.gameObject.SetActive(true);
					switch (ZenPondDecorationManagerClass.GetDecoType(jsonData))
					{
					case ZPDecoType.IAP:
						_costType.gameObject.SetActive(false);
						_costText.gameObject.SetActive(true);
						_costText.text = ZenPondDecorationManagerClass.GetIapLocalisedPrice(listItemDataDecorationClass.JsonData["index"].AsInt);
						break;
					case ZPDecoType.ESSENCE:
						_costType.gameObject.SetActive(true);
						_costText.gameObject.SetActive(true);
						_costText.text = ZenPondDecorationManagerClass.GetEssencePrice(decorationIndex);
						_costType.sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", "EssenceLarge");
						break;
					case ZPDecoType.NON_PURCHASABLE:
						_costType.gameObject.SetActive(false);
						_costText.gameObject.SetActive(false);
						break;
					}
				}
				else
				{
					_costText.gameObject.SetActive(false);
					_costType.gameObject.SetActive(false);
				}
				// The placed count goes into the English fallback and is also passed as the format
				// argument.
				_placedOrLockedText.text = Loc.T(placedCount + " placed in pond", "IDS_LISTITEM_DECORATION_PLACED_IN_POND", placedCount.ToString());
				break;
			case ListItemDecoLockStatus.LOCKED_BY_DRAGON_PATTERN:
			{
				_lockImage.sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", "Lock_White");
				_lockImage.gameObject.SetActive(true);
				_costType.gameObject.SetActive(false);
				_costText.gameObject.SetActive(false);
				_ownedCountText.transform.parent.gameObject.SetActive(false);
				_placedOrLockedText.color = REQUIRED_TEXT_COLOR;
				int patternUnlockId = jsonData["patternUnlockID"].AsInt;
				string patternName = FishNamesClass.PatternName(patternUnlockId);
				_placedOrLockedText.text = Loc.T("Dragon Required: " + patternName, "IDS_LISTITEM_DECORATION_DRAGON_REQUIRED", patternName);
				break;
			}
			case ListItemDecoLockStatus.PENDING_CLAIMABLE_CHECK:
			case ListItemDecoLockStatus.CLAIM_REJECTED:
			{
				// Only pending rows listen for claim results; rejected rows just show the
				// description.
				if (lockStatus == ListItemDecoLockStatus.PENDING_CLAIMABLE_CHECK)
				{
					OnReceivedClaimResult += ClaimReceivedHandler;
				}
				_lockImage.gameObject.SetActive(false);
				_costType.gameObject.SetActive(false);
				_costText.gameObject.SetActive(false);
				_ownedCountText.transform.parent.gameObject.SetActive(false);
				_placedOrLockedText.color = REQUIRED_TEXT_COLOR;
				string inEnglish;
				// A missing description is reported through HandleError and shown as placeholder
				// text.
				if (jsonData.ContainsKey("claimableDesc"))
				{
					inEnglish = jsonData["claimableDesc"];
				}
				else
				{
					inEnglish = "???";
					GameClass.HandleError("Missing key claimableDesc for decoration " + decorationIndex, true);
				}
				_placedOrLockedText.text = Loc.T(inEnglish, jsonData["claimableDescIDS"]);
				break;
			}
			}
		}
	}

	/// <summary>
	/// Shows or hides the optional glow object and starts it pulsing when shown.
	/// </summary>
	private void GlowImageUpdate(bool inSetGlow)
	{
		if (_buttonGlow != null)
		{
			_buttonGlow.gameObject.SetActive(inSetGlow);
			if (inSetGlow)
			{
				ButtonGlowPulser.PulseButtonGlow(_buttonGlow, 1f);
			}
		}
	}

	public override void FadeIn()
	{
		ListItemDecoLockStatus lockStatus = GetLockStatus();
		// Pending rows stay tappable so the claim check can be started.
		bool isInteractable = lockStatus == ListItemDecoLockStatus.UNLOCKED || lockStatus == ListItemDecoLockStatus.PENDING_CLAIMABLE_CHECK;
		float targetAlpha = (!isInteractable) ? NON_INTERACTABLE_ALPHA_VALUE : INTERACTABLE_ALPHA_VALUE;
		// The fade and the interactable change run only when alpha differs from the target; the
		// glow is updated either way.
		if (alpha != targetAlpha)
		{
			FadeTo(targetAlpha);
			if (_decoCanvasGroup != null)
			{
				_decoCanvasGroup.interactable = isInteractable;
			}
		}
		GlowImageUpdate(_glow);
	}

	private void SetToNonInteractable()
	{
		// Alpha is set directly here, without FadeTo.
		alpha = NON_INTERACTABLE_ALPHA_VALUE;
		if (_decoCanvasGroup != null)
		{
			_decoCanvasGroup.interactable = false;
		}
	}

	protected override void OnDisable()
	{
		// A disabled row stops receiving the shared claim broadcast.
		OnReceivedClaimResult -= ClaimReceivedHandler;
		base.OnDisable();
	}
}
