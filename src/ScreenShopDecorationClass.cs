/*
 * Builds the decoration shop as six category tabs. The toggle group calls GetCategoryListItemDatas
 * with a tab index to build that tab's items from the decoration JSON. The empty-category message
 * is hidden when population begins and shown only when a tab ends with zero items. ShowPromotion
 * stores an id, and the next completed forward transition forces the Premium tab and flags the
 * matching decoration. A backward transition clears the id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using SimpleJSON;

public class ScreenShopDecorationClass : ScreenPanelBaseClass
{
	#region publics & serialized privates
	/// <summary>
	/// Tab indexes are cast straight to this enum, so its order must match the order of the label
	/// array passed in Initialise.
	/// </summary>
	public enum DecoCategory { ESSENCE, PREMIUM, ROCK, PLANT, EFFECT, CURIO };

#pragma warning disable 0649
	[SerializeField] private Text _emptyCategoryText;
	[SerializeField] private ListItemCategoryToggleGroup _categoryToggleGroup;
#pragma warning restore 0649
	#endregion



	#region private variables
	private string _promotionId = string.Empty;
	#endregion



	#region private methodss
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Decorations", "IDS_SHOP_DECORATION_TITLE");
		base.Initialise();

		_categoryToggleGroup.Initialise
		(
			GetCategoryListItemDatas,
			new string[] { Loc.T("Essence", "IDS_ESSENCE_LABEL"), Loc.T("Premium", "IDS_PREMIUM_LABEL"), Loc.T("Rocks", "IDS_ROCKS_LABEL"), Loc.T("Plants", "IDS_PLANTS_LABEL"), Loc.T("Effects", "IDS_EFFECTS_LABEL"), Loc.T("Curios", "IDS_CURIOS_LABEL") }
		);

		_emptyCategoryText.gameObject.SetActive(false);

		_categoryToggleGroup.OnListPopulationBegin += delegate (int categoryIndex, int numPopuplated)
		{
			_emptyCategoryText.gameObject.SetActive(false);
		};

		_categoryToggleGroup.OnListPopulationFullyComplete += delegate (int categoryIndex, int numPopuplated)
		{
			bool isEmpty = numPopuplated == 0;
			if (isEmpty)
			{
				// The Premium tab gets its own message because its items depend on the in-app
				// store being open.
				_emptyCategoryText.text = (categoryIndex == (int)DecoCategory.PREMIUM ? Loc.T("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE") : Loc.T("No items available", "IDS_NO_ITEMS_AVAILABLE"));
			}

			_emptyCategoryText.gameObject.SetActive(isEmpty);
		};
	}

	public override void StartTransition(ScreenNavigator.Direction inDirection, Mode inMode, ref ScreenNavigator.OnTransitionUpdate outUpdateCallback, ref ScreenNavigator.OnTransitionComplete outCompleteCallback)
	{
		outUpdateCallback = null;
		outCompleteCallback = null;

		// Forward navigation refreshes the tabs once the transition completes. Any other direction
		// drops the promotion so later visits are not forced onto Premium.
		if (inDirection == ScreenNavigator.Direction.FORWARD)
		{
			outCompleteCallback = RefreshCategoryToggleGroup;
		}
		else
		{
			_promotionId = string.Empty;
		}
	}

	private void RefreshCategoryToggleGroup(ScreenNavigator.Direction inDirection, Mode inMode)
	{
		// Null leaves the choice of tab to the toggle group; a stored promotion id forces Premium.
		int? forcedCategory = null;
		if (!string.IsNullOrEmpty(_promotionId))
		{
			forcedCategory = (int)DecoCategory.PREMIUM;
		}
		_categoryToggleGroup.ShowCategory(forcedCategory);
	}

	private List<ListItemDataBaseClass> GetCategoryListItemDatas(int inCurrentIndex)
	{
		DecoCategory category = (DecoCategory)inCurrentIndex;
		List<ListItemDataBaseClass> listItemDatas = new List<ListItemDataBaseClass>();

		// A decoration whose tag array is empty is never listed, even under Essence or Premium,
		// because the tag loop body never runs.
		foreach (JSONNode decoration in GameClass.Obj.ZenPondDecorationData.Values)
		{
			var node = ZenPondDecorationManagerClass.CheckForAdditionalArray(decoration);
			var tagArray = node["tag"].AsArray;
			// Loops over the tags until the decoration is added, so it is listed once whatever its
			// number of tags.
			for (int t = tagArray.Count - 1; t >= 0; t--)
			{
				bool isInTag = false;
				switch (category)
				{
					case DecoCategory.ESSENCE:
						isInTag = node.ContainsKey("essencePrice");
						break;
					case DecoCategory.PREMIUM:
						isInTag = IAP.Obj.StoreOpen && node.ContainsKey("UsdEstimate");
						break;
					default:	// Other tags
						string itemTag = tagArray[t].Value;
						// Matches the lowercase enum name, so ROCK matches the tag "rock" and
						// CURIO matches "curio".
						if (itemTag == category.ToString().ToLower())
						{
							isInTag = node.ContainsKey("essencePrice") || IAP.Obj.StoreOpen;	// Currently only essence and IAP decorations are in all buyable categories
						}
						break;
				}

				if (isInTag)
				{
					// Only in-app decorations (those with UsdEstimate) whose id equals the stored
					// promotion id are marked as the promotion.
					bool isPromotionDecoration = node.ContainsKey("UsdEstimate") && node.ContainsKey("id") && node["id"].Value == _promotionId;
					listItemDatas.Add(new ListItemDataDecorationClass(node, isPromotionDecoration));
					break;
				}
			}
		}

		return listItemDatas;
	}
	#endregion



	#region public methodss
	/// <summary>
	/// Only stores the id; it takes effect at the next completed forward transition.
	/// </summary>
	public void ShowPromotion(string inId)
	{
		_promotionId = inId;
	}
	#endregion
}
