using System.Collections;
using AssetBundles;
using lib.utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base row of the premium shops (pearls, essence): one offer with its icon, quantity,
/// description, price and, for a timed offer, the time left. Tapping the row buys the offer
/// through the in-app purchase store.
/// </summary>
public class ListItemPremiumBaseClass : ListItemBaseClass
{
	/// <summary>
	/// Prices longer than this go in the wider long-price text.
	/// </summary>
	public const int LONG_PRICE_LENGTH = 8;

	[SerializeField] protected Image _icon;
	[SerializeField] protected Text _textName;
	[SerializeField] protected Text _textDescription;
	[SerializeField] protected Text _textLongDescription;
	[SerializeField] protected Text _localPrice;
	[SerializeField] protected Text _longPriceOrVideoStatusText;

	protected IEnumerator _timerCoroutine;

	private bool _isEnabled = true;

	/// <summary>
	/// A disabled row is drawn half transparent; its button is set apart from this.
	/// </summary>
	public bool IsEnabled
	{
		set
		{
			_isEnabled = value;
			_icon.color = new Color(1, 1, 1, _isEnabled ? 1 : 0.5f);
		}
	}

	public override void RunTimeReset()
	{
		ListItemDataPremiumClass data = Data as ListItemDataPremiumClass;
		if (data != null)
		{
			SetupListItemUsingType(data);
		}
	}

	protected virtual Sprite DefaultSprite()
	{
		return null;
	}

	/// <summary>
	/// Sets the row up as a priced offer; the tap buys it.
	/// </summary>
	protected virtual void SetupListItemUsingType(ListItemDataPremiumClass inData)
	{
		RipplingButtonClass button = GetComponent<RipplingButtonClass>();
		if (button != null)
		{
			button.RippleEndEvent = PurchaseTriggeredHandler;
			button.interactable = true;
		}
		IsEnabled = true;

		if (inData.Icon == null && !string.IsNullOrEmpty(inData.IconName))
		{
			inData.Icon = AssetBundleManager.LoadSprite(GameClass.ASSETS_ASSETBUNDLE_NAME, inData.IconName, true);
		}
		_icon.sprite = inData.Icon != null ? inData.Icon : DefaultSprite();

		_textName.text = inData.PurchaseQty.ToString();
		_textDescription.text = inData.Description;

		// The price goes in the wide text when it, or the longest price of the list, is too long
		// for the price tag.
		string price = inData.Price ?? string.Empty;
		int longestPriceLength = price.Length;
		ListControlPremiumShopBaseClass list = transform.parent != null ? transform.parent.GetComponent<ListControlPremiumShopBaseClass>() : null;
		if (list != null && list.LongestPriceLength > longestPriceLength)
		{
			longestPriceLength = list.LongestPriceLength;
		}
		bool isLongPrice = longestPriceLength > LONG_PRICE_LENGTH;
		_localPrice.gameObject.SetActive(!isLongPrice);
		_localPrice.text = price;
		_longPriceOrVideoStatusText.gameObject.SetActive(isLongPrice);
		_longPriceOrVideoStatusText.text = price;

		// A special offer shows its banner, with the extra percentage when it has one.
		bool hasBanner = !string.IsNullOrEmpty(inData.Banner);
		_textLongDescription.gameObject.SetActive(hasBanner || inData.ProductEndTime > 0);
		_textLongDescription.text = hasBanner ? (string.IsNullOrEmpty(inData.PercentageExtra) ? inData.Banner : inData.Banner + " +" + inData.PercentageExtra + "%") : string.Empty;

		StartTimer();
	}

	public override void FadeIn()
	{
		base.FadeIn();
		StartTimer();
	}

	/// <summary>
	/// (Re)starts the countdown of a timed offer; a hidden row starts it when it fades in.
	/// </summary>
	private void StartTimer()
	{
		if (_timerCoroutine != null)
		{
			StopCoroutine(_timerCoroutine);
			_timerCoroutine = null;
		}
		ListItemDataPremiumClass data = Data as ListItemDataPremiumClass;
		if (data != null && data.ProductEndTime > 0 && isActiveAndEnabled)
		{
			StartCoroutine(_timerCoroutine = AdvanceTime());
		}
	}

	/// <summary>
	/// Counts down a timed offer once a second; when it ends, the list rechecks its products.
	/// </summary>
	protected IEnumerator AdvanceTime()
	{
		ListItemDataPremiumClass data = Data as ListItemDataPremiumClass;
		while (data != null && data == Data)
		{
			int secondsLeft = data.ProductEndTime - GameClass.Obj.ServerTimeNow;
			if (secondsLeft <= 0)
			{
				_timerCoroutine = null;
				ListControlPremiumShopBaseClass list = transform.parent != null ? transform.parent.GetComponent<ListControlPremiumShopBaseClass>() : null;
				if (list != null)
				{
					list.CheckAllProducts();
				}
				yield break;
			}
			_textLongDescription.gameObject.SetActive(true);
			_textLongDescription.text = Common.DelayToFullString(secondsLeft);
			yield return new WaitForSecondsRealtime(1);
		}
		_timerCoroutine = null;
	}

	private void PurchaseTriggeredHandler()
	{
		ListItemDataPremiumClass data = Data as ListItemDataPremiumClass;
		if (data != null && !string.IsNullOrEmpty(data.Identifier))
		{
			InAppPurchaseStore.BuyConsumable(data.Identifier, data.Type);
		}
	}
}
