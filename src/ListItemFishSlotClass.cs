using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the koi slots list: a koi with its name, or an empty slot.
/// </summary>
public class ListItemFishSlotClass : ListItemFishBaseClass
{
	[SerializeField] private Text _fishNameText;

	public override void RunTimeReset()
	{
		ListItemDataFishSlotClass data = Data as ListItemDataFishSlotClass;
		if (data != null)
		{
			bool hasFish = data.Genetics != null;
			_uiKoi.gameObject.SetActive(hasFish);
			_fishNameText.text = hasFish ? data.Genetics.DisplayDefaultName : string.Empty;
			if (hasFish)
			{
				CreateFishFromGenetics(data.Genetics);
			}
		}
	}
}
