using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component on a list's content object. It keeps the list's rows in order, each a
/// ListItemBaseClass child given its data, and shows, reuses and removes them. Rows are kept when
/// the list is hidden, so a refill can reuse them through ReplaceData and ShowItem.
/// </summary>
public class ListCollectionBaseClass : MonoBehaviour
{
	protected List<ListItemBaseClass> _listItems = new List<ListItemBaseClass>();
	private bool _hasInit;

	/// <summary>
	/// Also makes what the list prefab holds beside the content: the scroll bar, whose handle image
	/// fades in while the list is dragged.
	/// </summary>
	public virtual void Initialise()
	{
		_hasInit = true;
		GameObject scrollBar = new GameObject("Scrollbar");
		scrollBar.SetActive(false);
		scrollBar.transform.SetParent(transform.parent, false);
		scrollBar.AddComponent<ScrollBarFadingClass>();
		scrollBar.GetComponentInChildren<EasyMonoBehaviour>(true).gameObject.AddComponent<Image>();
		scrollBar.SetActive(true);
	}

	/// <summary>
	/// Shows every row that has data, after the given delay.
	/// </summary>
	public virtual void ShowList(float inDelayTime = 0)
	{
		if (!_hasInit)
		{
			Initialise();
		}
		if (inDelayTime > 0 && isActiveAndEnabled)
		{
			StartCoroutine(ShowListAfterDelay(inDelayTime));
		}
		else
		{
			ShowAllItems();
		}
	}

	private IEnumerator ShowListAfterDelay(float inDelayTime)
	{
		yield return new WaitForSeconds(inDelayTime);
		ShowAllItems();
	}

	private void ShowAllItems()
	{
		for (int i = 0; i < _listItems.Count; i++)
		{
			if (_listItems[i].Data != null)
			{
				ShowItem(i);
			}
		}
		AdjustHeight();
	}

	public int Count
	{
		get { return _listItems.Count; }
	}

	public ListItemBaseClass GetItem(int inIndex)
	{
		return _listItems[inIndex];
	}

	/// <summary>
	/// Adds a row at the end, or at the top when inAtTop, parenting it under the list if it is not
	/// already there, and shows it when inShow.
	/// </summary>
	public void AddItem(ListItemBaseClass inListItem, bool inAtTop = false, bool inShow = true)
	{
		if (inListItem.transform.parent != transform)
		{
			inListItem.transform.SetParent(transform, false);
		}
		if (inAtTop)
		{
			_listItems.Insert(0, inListItem);
			inListItem.transform.SetAsFirstSibling();
		}
		else
		{
			_listItems.Add(inListItem);
			inListItem.transform.SetAsLastSibling();
		}

		if (inShow)
		{
			ShowItem(_listItems.IndexOf(inListItem));
		}
		else
		{
			inListItem.gameObject.SetActive(false);
		}
		AdjustHeight();
	}

	/// <summary>
	/// A new row made from the list's (inactive) row prefab, given its data and added at the end.
	/// </summary>
	public T AddItemFromPrefab<T>(T inPrefab, ListItemDataBaseClass inData) where T : ListItemBaseClass
	{
		T listItem = Instantiate(inPrefab, transform);
		listItem.gameObject.SetActive(true);
		listItem.Data = inData;
		AddItem(listItem, false, true);
		return listItem;
	}

	public void ReplaceData(int inIndex, ListItemDataBaseClass inData)
	{
		_listItems[inIndex].Data = inData;
	}

	/// <summary>
	/// Activates the row and fades it in; inAdjustHeight also recomputes the list height at once. A
	/// row of a hidden list fades in when the list is next shown.
	/// </summary>
	public void ShowItem(int inIndex, bool inAdjustHeight = false)
	{
		ListItemBaseClass listItem = _listItems[inIndex];
		listItem.gameObject.SetActive(true);
		if (listItem.isActiveAndEnabled)
		{
			listItem.FadeIn();
		}
		if (inAdjustHeight)
		{
			AdjustHeight();
		}
	}

	/// <summary>
	/// Takes the row out of the list; the caller destroys it.
	/// </summary>
	public void RemoveItem(ListItemBaseClass inListItem)
	{
		if (_listItems.Remove(inListItem))
		{
			AdjustHeight();
		}
	}

	/// <summary>
	/// Hides every row and clears its data, keeping the rows for reuse.
	/// </summary>
	public void HideListAndClearData()
	{
		for (int i = 0; i < _listItems.Count; i++)
		{
			ListItemBaseClass listItem = _listItems[i];
			listItem.StopFading();
			listItem.Data = null;
			listItem.gameObject.SetActive(false);
		}
		AdjustHeight();
	}

	/// <summary>
	/// Destroys every row, leaving the list empty for a rebuild.
	/// </summary>
	public void RunTimeReset()
	{
		StopAllCoroutines();
		for (int i = 0; i < _listItems.Count; i++)
		{
			if (_listItems[i] != null)
			{
				_listItems[i].gameObject.SetActive(false);
				Destroy(_listItems[i].gameObject);
			}
		}
		_listItems.Clear();
		AdjustHeight();
	}

	/// <summary>
	/// Sets the list's height to the total height of its visible rows, with the spacing and
	/// padding of its vertical layout group when it has one.
	/// </summary>
	public void AdjustHeight()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		if (rectTransform == null)
		{
			return;
		}
		VerticalLayoutGroup layoutGroup = GetComponent<VerticalLayoutGroup>();
		float height = 0;
		int visibleCount = 0;
		for (int i = 0; i < _listItems.Count; i++)
		{
			ListItemBaseClass listItem = _listItems[i];
			if (listItem != null && listItem.gameObject.activeSelf)
			{
				RectTransform itemTransform = listItem.GetComponent<RectTransform>();
				LayoutElement layoutElement = listItem.GetComponent<LayoutElement>();
				if (layoutElement != null && layoutElement.preferredHeight > 0)
				{
					height += layoutElement.preferredHeight;
				}
				else if (itemTransform != null)
				{
					height += itemTransform.rect.height;
				}
				visibleCount++;
			}
		}
		if (layoutGroup != null)
		{
			height += layoutGroup.padding.top + layoutGroup.padding.bottom + layoutGroup.spacing * Mathf.Max(0, visibleCount - 1);
		}
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}

	protected virtual void OnDisable()
	{
	}
}
