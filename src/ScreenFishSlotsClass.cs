using UnityEngine;

/// <summary>
/// Koi slots screen: one row for each of the player's koi, then the free slots.
/// </summary>
public class ScreenFishSlotsClass : ScreenPanelBaseClass
{
	[SerializeField] private ListCollectionBaseClass _fishSlotsList;
	[SerializeField] private ListItemFishSlotClass _listItemPrefab;

	protected override void Initialise()
	{
		base.Initialise();
		_listItemPrefab.gameObject.SetActive(false);
		_fishSlotsList.Initialise();
	}

	public override void SetActive(bool inActive, Mode inMode)
	{
		base.SetActive(inActive, inMode);
		if (inActive)
		{
			if (inMode == Mode.Add)
			{
				PopulateFishSlots();
			}
			else
			{
				_fishSlotsList.ShowList();
			}
		}
	}

	/// <summary>
	/// Shows a koi that has just arrived while the screen is open.
	/// </summary>
	public void RefreshAfterNewFishAdded()
	{
		PopulateFishSlots();
	}

	private void PopulateFishSlots()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		_fishSlotsList.RunTimeReset();
		int slotCount = Mathf.Max(gameData.FishSlotCount, gameData.FishList.Count);
		for (int i = 0; i < slotCount; i++)
		{
			_fishSlotsList.AddItemFromPrefab(_listItemPrefab, new ListItemDataFishSlotClass(i < gameData.FishList.Count ? gameData.FishList[i] : null, true));
		}
	}
}
