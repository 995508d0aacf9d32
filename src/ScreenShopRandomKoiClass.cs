using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop of a random-colour koi of one pattern, set with SetContext before the screen is shown.
/// </summary>
public class ScreenShopRandomKoiClass : ScreenPanelBaseClass
{
	[SerializeField] private Text _labelText;
	[SerializeField] private Text _priceText;

	private ListItemDataShopItemClass _shopItem;

	/// <summary>
	/// The shop item to show; null clears it.
	/// </summary>
	public void SetContext(ListItemDataShopItemClass inShopItem)
	{
		_shopItem = inShopItem;
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			_labelText.text = _shopItem != null ? _shopItem.Label : string.Empty;
			_priceText.text = _shopItem != null ? _shopItem.Price.ToString() : string.Empty;
		}
	}
}
