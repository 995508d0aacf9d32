/*
 * Fills a list with one category of rows, picked by a set of toggles. Picking a toggle, by tap or
 * through ShowCategory, stops any fill in progress, hides and clears the rows, then fills them
 * again from the delegate given to Initialise. Rows are added one every 0.05 seconds. Listeners
 * hear when a fill begins and when its last row is in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class ListItemCategoryToggleGroup : MonoBehaviour
{
	public delegate List<ListItemDataBaseClass> GetCategoryListItemDatasDelegate(int inCurrentIndex);
	public delegate void ListPopulationEventHandler(int inCurrentIndex, int numPopulated);

	public event ListPopulationEventHandler OnListPopulationBegin;
	public event ListPopulationEventHandler OnListPopulationFullyComplete;

	[SerializeField]
	private Toggle[] _toggles;

	[SerializeField]
	private ListCollectionBaseClass _listCollection;

	[SerializeField]
	private GameObject _listItemPrefab;

	private GetCategoryListItemDatasDelegate _getCategoryListItemDatas;
	private int _currentToggleIndex;
	private Coroutine _listCoroutine;

	public void Initialise(GetCategoryListItemDatasDelegate inGetCategoryListItemDatas, params string[] inToggleTexts)
	{
		_getCategoryListItemDatas = inGetCategoryListItemDatas;
		// inToggleTexts needs at least one text per toggle.
		for (int i = 0, l = _toggles.Length; i < l; i++)
		{
			Toggle toggle = _toggles[i];
			Text toggleText = toggle.GetComponentInChildren<Text>();
			toggleText.text = inToggleTexts[i];
			toggle.onValueChanged.AddListener(ToggleTriggeredHandler);
		}
		_listCollection.Initialise();
	}

	private void ToggleTriggeredHandler(bool inBool)
	{
		if (inBool)
		{
			int l = _toggles.Length;
			// The first toggle that is on counts as the picked one.
			int toggledOnIndex = -1;
			for (int i = 0; i < l; i++)
			{
				if (_toggles[i].isOn)
				{
					toggledOnIndex = i;
					break;
				}
			}
			if (toggledOnIndex >= 0)
			{
				// Tapping the category already shown does not refill it.
				if (toggledOnIndex != _currentToggleIndex)
				{
					_currentToggleIndex = toggledOnIndex;
					ShowCategory(null);
				}
			}
		}
	}

	private IEnumerator PopulateListItems(List<ListItemDataBaseClass> inDatas)
	{
		int numDatas = inDatas.Count;
		if (OnListPopulationBegin != null)
		{
			OnListPopulationBegin(_currentToggleIndex, numDatas);
		}
		if (numDatas == 0)
		{
			_listCollection.AdjustHeight();
		}
		else
		{
			int nextAddListItemIndex = 0;
			for (int i = 0; i < numDatas; i++)
			{
				ListItemDataBaseClass data = inDatas[i];
				// Kept rows are reused in order, and a new one is made only once all of them are
				// used: with 3 kept rows and 5 datas, rows 0 to 2 get new data and 2 rows are
				// made.
				if (_listCollection.Count == nextAddListItemIndex)
				{
					ListItemBaseClass listItem = Instantiate(_listItemPrefab).GetComponent<ListItemBaseClass>();
					listItem.transform.SetParent(_listCollection.transform, false);
					listItem.Data = data;
					_listCollection.AddItem(listItem, false, true);
				}
				else
				{
					_listCollection.ReplaceData(nextAddListItemIndex, data);
					_listCollection.ShowItem(nextAddListItemIndex, true);
				}
				nextAddListItemIndex++;
				yield return new WaitForSeconds(0.05f);
			}
		}
		if (OnListPopulationFullyComplete != null)
		{
			OnListPopulationFullyComplete(_currentToggleIndex, numDatas);
		}
	}

	public void ShowCategory(int? inToggleIndex)
	{
		bool toggleValueChanged = false;
		if (inToggleIndex.HasValue)
		{
			int toggleIndex = inToggleIndex.Value;
			// check if toggle value has changed before setting _currentToggleIndex
			if ((toggleIndex >= 0) && (toggleIndex < _toggles.Length))
			{
				if (toggleIndex != _currentToggleIndex)
				{
					// The old toggle goes off first, so the new one's handler finds it as the one
					// on. That handler sets _currentToggleIndex and refills the list, which is why
					// toggleValueChanged skips the refill below.
					Toggle fromCurrentToggle = _toggles[_currentToggleIndex];
					fromCurrentToggle.isOn = false;
					Toggle toCurrentToggle = _toggles[toggleIndex];
					toCurrentToggle.isOn = true;
					toggleValueChanged = true;
				}
			}
			else
			{
				GameClass.HandleError("Trying to show out of bounds toggle index " + toggleIndex + ", prefab name: " +
				                      _listItemPrefab.name);
			}
		}

		if (!toggleValueChanged)
		{
			// The old fill is stopped first so it cannot add rows of the previous category.
			if (_listCoroutine != null)
			{
				StopCoroutine(_listCoroutine);
			}
			_listCollection.HideListAndClearData();
			_listCoroutine = StartCoroutine(PopulateListItems(_getCategoryListItemDatas(_currentToggleIndex)));
		}
	}
}
