/*
 * Tracks a player's progress through one portal level's crafting table, read as a JSON array from
 * GameClass.Obj.GemsData. Each table row has a "first" and an optional "second" ingredient, each a
 * gem or a prey with a required count, plus a "result" that is a gem or the portal. Runtime counts
 * sit in _progressData, whose rows match the JSON rows by index. State is built fresh by
 * InitialiseFromLevel or rebuilt from a saved string by InitialiseFromData and LoadData, and
 * ToString writes that same string back. Eating prey and crafting change the counts; completion
 * and remaining totals are worked out recursively along the chain of gem results; the row3_
 * methods show the rows as a three-row view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using lib.utils;

public class GemProgressDataClass
{
	/// <summary>
	/// Raised once by OnPreyEaten for each call that credits a prey, with EventArgs.Empty.
	/// </summary>
	public event EventHandler PREY_EATEN;
	
	public GemProgressDataClass(string inGemData)
	{
		InitialiseFromData(inGemData);
	}

	public void InitialiseFromData(string inGemProgressData)
	{
		// The saved string is kept until LoadData consumes it, so loading can be retried once
		// GemsData exists.
		_gemProgressDataToLoad = inGemProgressData;
		_ready = false;
		
		// Without the level table nothing can be parsed; the object stays not ready and the string
		// stays pending.
		if (GameClass.Obj.GemsData == null)
			return;
		
		if (_gemProgressDataToLoad != null)
			LoadData();
	}
	
	public void InitialiseFromLevel(int inLevel)
	{
		if (GameClass.Obj.GemsData != null)
		{
			// A level with no key in GemsData is rejected with an exception, not left half-built.
			if (GameClass.Obj.GemsData[inLevel.ToString()] != null)
			{
				// GET ALL ROWS
				_gemLevelData = GameClass.Obj.GemsData[inLevel.ToString()].AsArray;
				_portalLevel = inLevel;
				_portalCrafted = false;
				_portalOpened = false;
				
				// Every item starts at its first alternative id (index 0) with a count of zero.
				_progressData = new GemLevelDataClass(_portalLevel);
				for (int i = 0; i < _gemLevelData.Count; i++)
				{
					GemLevelRowDataClass data = new GemLevelRowDataClass();
					
					JSONClass gemLevelRow = _gemLevelData[i].AsObject;
					if (gemLevelRow.ContainsKey("first") == true)
					{
						data.first = new GemLevelRowItemDataClass();
						data.first.progressIdIndex = 0;
						JSONArray ids = gemLevelRow["first"]["id"].AsArray;
						data.first.ids = new int[ids.Count];
						for (int j = 0; j < ids.Count; j++)
							data.first.ids[j] = ids[j].AsInt;
						data.first.id = data.first.ids[0];
						data.first.count = 0;
					}
					
					if (gemLevelRow.ContainsKey("second") == true)
					{
						data.second = new GemLevelRowItemDataClass();
						data.second.progressIdIndex = 0;
						JSONArray ids = gemLevelRow["second"]["id"].AsArray;
						data.second.ids = new int[ids.Count];
						for (int j = 0; j < ids.Count; j++)
							data.second.ids[j] = ids[j].AsInt;
						data.second.id = data.second.ids[0];
						data.second.count = 0;
					}
					
					_progressData.rows.Add(data);
				}
			
				_ready = true;
			}
			else
			{
				throw new Exception(inLevel.ToString() + " is greater than GemsData levels");
			}
		}
		else
		{
			throw new Exception("GemsData is not available");
		}
	}
	
	public void LoadData()
	{
		// A second call after a successful load does nothing, so pending data is applied only
		// once.
		if (Ready == true)
			return;
		
		int rowIndex;
		bool first;
		
		// Saved format is "level-state^index-count^index-count...", for example "4-1^0-3^1-0":
		// level 4, state 1, then one entry per item in table order.
		string[] allItems = _gemProgressDataToLoad.Split(SEPARATOR_2);
		string[] levelData = allItems[0].Split(SEPARATOR_1);
		
		_portalLevel = int.Parse(levelData[0]);
		// State "2" means opened and "1" means crafted; an opened portal also counts as crafted.
		_portalOpened = (levelData[1] == "2") ? true : false;
		_portalCrafted = (levelData[1] == "1") ? true : ((_portalOpened == true) ? true : false);
		_gemLevelData = GameClass.Obj.GemsData[_portalLevel.ToString()].AsArray;
		
		_preyIdList = new List<int>();
		_progressData = new GemLevelDataClass(_portalLevel);
		// Every row gets an empty runtime object first, so rowIndex from GetItemObject can index
		// into the list before items are filled.
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			_progressData.rows.Add(new GemLevelRowDataClass());
		}
		
		// Entry i of the save (after the level header) is item i - 1 in the numbering used by
		// GetItemObject.
		for (int i = 1; i < allItems.Length; i++)
		{
			string[] parts = allItems[i].Split(SEPARATOR_1);
			int progressIdIndex = int.Parse(parts[0]);
			int count = int.Parse(parts[1]);
			
			// Entries past the last item in the table get a null object and are skipped.
			JSONClass itemObject = GetItemObject(i - 1, out rowIndex, out first);
			if (itemObject != null)
			{
				GemLevelRowDataClass row = _progressData.rows[rowIndex];
				JSONClass gemRow = _gemLevelData[rowIndex].AsObject;
				
				if (first == true)
				{
					row.first = new GemLevelRowItemDataClass();
					row.first.progressIdIndex = progressIdIndex;
					
					JSONArray idArray = gemRow["first"]["id"].AsArray;
					row.first.ids = new int[idArray.Count];
					for (int j = 0; j < idArray.Count; j++)
						row.first.ids[j] = idArray[j].AsInt;
					
					// The saved index picks which of the JSON "id" alternatives is active.
					row.first.id = row.first.ids[progressIdIndex];
					row.first.count = count;
					row.first.SetGemType(gemRow["first"]["type"].Value);
					
					// A gem id with no colour bits gets a colour from the row that produces that
					// symbol; prey ids are gathered so OnPreyEaten can ignore other prey.
					if (gemRow["first"]["type"].Value == "gem" && GemDataClass.GemHasNoColour(row.first.id) == true)
					{
						int colour = AssignGemIDFromPreyEquation(row.first.id);
						
						row.first.id = row.first.id | colour;
					}
					else if (gemRow["first"]["type"].Value == "prey")
					{
						_preyIdList.Add(row.first.id);
					}
				}
				else
				{
					row.second = new GemLevelRowItemDataClass();
					row.second.progressIdIndex = progressIdIndex;
					
					JSONArray idArray = gemRow["second"]["id"].AsArray;
					row.second.ids = new int[idArray.Count];
					for (int j = 0; j < idArray.Count; j++)
						row.second.ids[j] = idArray[j].AsInt;
						
					row.second.id = row.second.ids[progressIdIndex];
					row.second.count = count;
					row.second.SetGemType(gemRow["second"]["type"].Value);
					
					if (gemRow["second"]["type"].Value == "gem" && GemDataClass.GemHasNoColour(row.second.id) == true)
					{
						int colour = AssignGemIDFromPreyEquation(row.second.id);
						
						row.second.id = row.second.id | colour;
					}
					else if (gemRow["second"]["type"].Value == "prey")
					{
						_preyIdList.Add(row.second.id);
					}
				}
				
				// A result type other than "gem" is stored as a portal.
				row.result = new GemLevelRowResultDataClass();
				if (gemRow["result"]["type"].Value == "gem")
				{
					row.result.type = GemItemType.gem;
					row.result.id = gemRow["result"]["id"].AsInt;
					
					if (GemDataClass.GemHasNoColour(row.result.id) == true)
					{
						// AssignGemIDFromPreyEquation returns colour and symbol together, so its
						// value replaces the id.
						row.result.id = AssignGemIDFromPreyEquation(row.result.id);
					}
				}
				else
				{
					row.result.type = GemItemType.portal;
					row.result.id = gemRow["result"]["id"].AsInt;
				}
			}
		}
		
		_ready = true;
		_gemProgressDataToLoad = null;
	}
	
	/// <summary>
	/// Numbers items in row order, first then second when present. For rows [first+second, first,
	/// first+second], offsets 0 and 1 are row 0, offset 2 is row 1 first, and offsets 3 and 4 are
	/// row 2.
	/// </summary>
	private JSONClass GetItemObject(int inOffset, out int outRowIndex, out bool outFirstItemInRow)
	{
		int offset = 0;
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			if (inOffset == (offset + 0))
			{
				outRowIndex = i;
				outFirstItemInRow = true;
				return _gemLevelData[i]["first"].AsObject;
			}
			
			offset++;
			if (_gemLevelData[i].ContainsKey("second") == true)
			{
				if (inOffset == (offset + 0))
				{
					outRowIndex = i;
					outFirstItemInRow = false;
					return _gemLevelData[i]["second"].AsObject;
				}
				offset++;
			}
		}
		
		// An offset past the last item returns null with rowIndex -1.
		outRowIndex = -1;
		outFirstItemInRow = false;
		
		return null;
	}
	
	/// <summary>
	/// Finds the row whose gem result has the given symbol and takes a colour from its ingredients,
	/// in this order: first gem, second gem, first prey, second prey. For example, symbol 0x02 made
	/// from prey 2 gets red 0x20 and returns 0x22. If no row makes that symbol it is returned
	/// unchanged.
	/// </summary>
	public int AssignGemIDFromPreyEquation(int inGemSymbol)
	{
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			GemLevelRowDataClass row = _progressData.rows[i];
			
			if (row.result.type == GemItemType.gem)
			{
				if (GemDataClass.GemSymbolFromID(row.result.id) == inGemSymbol)
				{
					int colour = 0x00;
					
					// SEE IF FIRST PREY HAS ITS OWN COLOUR
					if (row.first.type == GemItemType.gem)
					{
						colour = GemDataClass.GemColourFromID(row.first.id);
					}
					// FALLBACK TO SECOND PREY
					if (colour == 0x00 && row.second != null && row.second.type == GemItemType.gem)
					{
						colour = GemDataClass.GemColourFromID(row.second.id);
					}
					
					if (colour == 0x00 && row.first.type == GemItemType.prey)
					{
						colour = GemDataClass.GemColourFromPreyID(row.first.id);
					}
					// FALLBACK TO SECOND PREY
					if (colour == 0x00 && row.second != null && row.second.type == GemItemType.prey)
					{
						colour = GemDataClass.GemColourFromPreyID(row.second.id);
					}
					
					return (colour | inGemSymbol);
				}
			}
		}
		
		return inGemSymbol;
	}
	
	public int PortalLevel {
		get { return _portalLevel; }
	}
	
	public bool PortalCrafted {
		get { return _portalCrafted; }
	}
	
	public bool PortalOpened {
		get { return _portalOpened; }
	}
	
	/// <summary>
	/// Only sets the flag; ToString then saves state "2".
	/// </summary>
	public void SetPortalOpened()
	{
		_portalOpened = true;
	}
	
	// 3-item support
	private int Convert5to3(int inRow)
	{
		// INDEXES
		// 5 ROWS {0, 1, 2, 3, 4}
		// 0		| 0
		// 1, 2		| 1
		// 3, 4		| 2
		
		int result = 0;
		
		if (_portalLevel <= 3)
			result = inRow;
		else if (_portalLevel == 4)
			result = (inRow == 0) ? 0 : inRow - 1;
		else
			result = (inRow == 0) ? 0 : ((inRow < 3) ? inRow - 1 : inRow - 2);
		
		return result;
	}
	
	/// <summary>
	/// Maps a three-row view index to a table row. Level 4: 0→0, 1→2, 2→3. Level 5 and up: 0→0,
	/// 1→2, 2→4. Levels up to 3 map unchanged. The skipped rows (1, and also 3 from level 5) are
	/// the hidden rows handled by CheckForCraftingHiddenRows.
	/// </summary>
	private int Convert3to5(int inRow)
	{
		int result = 0;
		
		if (_portalLevel <= 3)
			result = inRow;
		else if (_portalLevel == 4)
			result = (inRow == 0) ? 0 : inRow + 1;
		else
			result = (inRow == 0) ? 0 : ((inRow == 1) ? 2 : 4);
		
		return result;
	}
	
	public int row3_ItemIDForRow(int inRow, bool inFirstItem)
	{
		return ItemIDForRow(Convert3to5(inRow), inFirstItem);
	}
	
	public int ItemIDForRow(int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass row = _progressData.rows[inRow];
		if (inFirstItem == true)
			return row.first.id;
		
		// A row with no second item reports id 0.
		if (row.second == null)
			return 0;
		
		return row.second.id;
	}
	
	/// <summary>
	/// The view's last row also counts the hidden row's progress, scaled by that row's required
	/// count. Example with five rows, view row 2, first item: row 4 holds 1, row 1 requires 3 and
	/// holds 2, so 1 * 3 + 2 = 5.
	/// </summary>
	public int row3_ItemCollectedForRow(int inRow, bool inFirstItem)
	{
		if (inRow < (row3_length - 1))
		{
			return ItemCollectedForRow(Convert3to5(inRow), inFirstItem);
		}
		else
		{
			int multiplier = 1;
			int added = 0;
			
			if (length == 4 && inFirstItem == true)
			{
				int hidenId = (inFirstItem == true) ? 1 : 3;
				
				added = ItemCollectedForRow(hidenId, true);
				multiplier = ItemCountForRow(hidenId, true);
			}
			else if (length > 4)
			{
				int hidenId = (inFirstItem == true) ? 1 : 3;
				
				added = ItemCollectedForRow(hidenId, true);
				multiplier = ItemCountForRow(hidenId, true);
			}
				
			return (ItemCollectedForRow(Convert3to5(inRow), inFirstItem)
				* multiplier)
				+ added;
		}
	}
	
	/// <summary>
	/// Runtime count held, which can grow past the required count from ItemCountForRow.
	/// </summary>
	public int ItemCollectedForRow(int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass row = _progressData.rows[inRow];
		if (inFirstItem == true)
			return row.first.count;
		
		return row.second.count;
	}
	
	/// <summary>
	/// Same scaling as row3_ItemCollectedForRow, so collected and required on the last view row use
	/// the same units.
	/// </summary>
	public int row3_ItemCountForRow(int inRow, bool inFirstItem)
	{
		if (inRow < (row3_length - 1))
		{
			return ItemCountForRow(Convert3to5(inRow), inFirstItem);
		}
		else
		{
			int multiplier = 1;
			
			if (length == 4 && inFirstItem == true)
			{
				int hidenId = (inFirstItem == true) ? 1 : 3;
				
				multiplier = ItemCountForRow(hidenId, true);
			}
			else if (length > 4)
			{
				int hidenId = (inFirstItem == true) ? 1 : 3;
				
				multiplier = ItemCountForRow(hidenId, true);
			}
				
			return (ItemCountForRow(Convert3to5(inRow), inFirstItem)
				* multiplier);
		}
	}
	
	/// <summary>
	/// Required count from the JSON table, not runtime progress.
	/// </summary>
	public int ItemCountForRow(int inRow, bool inFirstItem)
	{
		string itemtype = "second";
		if (inFirstItem == true)
			itemtype = "first";
			
		return _gemLevelData[inRow][itemtype]["count"].AsInt;
	}
	
	public GemItemType row3_ItemTypeForRow(int inRow, bool inFirstItem)
	{
		return ItemTypeForRow(Convert3to5(inRow), inFirstItem);
	}
	
	public GemItemType ItemTypeForRow(int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass row = _progressData.rows[inRow];
		if (inFirstItem == true)
			return row.first.type;
		
		return row.second.type;
	}
	
	public bool row3_RowHasSecond(int inRow)
	{
		return RowHasSecond(Convert3to5(inRow));
	}
	
	public bool RowHasSecond(int inRow)
	{
		bool result = false;
		GemLevelRowDataClass row = _progressData.rows[inRow];
		if (row.second != null)
			result = true;
			
		return result;
	}
	
	public GemLevelRowResultDataClass row3_ResultDataForRow(int inRow)
	{
		return ResultDataForRow(Convert3to5(inRow));
	}
	
	public GemLevelRowResultDataClass ResultDataForRow(int inRow)
	{
		return _progressData.rows[inRow].result;
	}
	
	/// <summary>
	/// At most three rows are shown; the last view index is row3_length - 1.
	/// </summary>
	public int row3_length {
		get { return (_progressData.rows.Count > 3) ? 3 : _progressData.rows.Count; } 
	}
	
	public int length {
		get { return _progressData.rows.Count; }
	}
	
	public bool Ready { 
		get { return _ready; }
	}
	
	public override string ToString ()
	{
		// Opened wins over crafted, matching how LoadData reads the state back.
		string result = _portalLevel.ToString() + SEPARATOR_1 + ((_portalOpened == true) ? "2" : ((_portalCrafted == true) ? "1" : "0"));
		
		// Entries are written in the same first-then-second order that GetItemObject numbers, so
		// LoadData reads them back into the same items.
		for (int i = 0; i < _progressData.rows.Count; i++)
		{
			GemLevelRowDataClass row = _progressData.rows[i];

			if (row.first != null)
				result += SEPARATOR_2.ToString() + row.first.progressIdIndex + SEPARATOR_1 + row.first.count;
			
			if (row.second != null)
				result += SEPARATOR_2.ToString() + row.second.progressIdIndex + SEPARATOR_1 + row.second.count;
		}
		
		return result;
	}
	
	/// <summary>
	/// Only the first incomplete row with a matching prey item is credited. When both items in that
	/// row match, both are counted and the outputs describe the second. outAccumulated is -1 when
	/// nothing was credited.
	/// </summary>
	public void OnPreyEaten(int inPreyID, out bool outFirst, out int outRowIndex, out int outAccumulated)
	{
		bool eaten = false;
		int accu = -1;
		outFirst = false;
		outRowIndex = -1;
		
		// Only prey collected into _preyIdList by LoadData are credited, and none once the portal
		// is crafted.
		if (PortalCrafted == false && _preyIdList.IndexOf(inPreyID) >= 0)
		{
			// Rows already complete are skipped, so extra prey flow into later rows that use the
			// same prey.
			for (int i = 0; i < _progressData.rows.Count && eaten != true; i++)
			{
				bool isComplete = IsRowCompleted(i);
				if (isComplete == false)
				{
					GemLevelRowDataClass row = _progressData.rows[i];
					JSONClass gemLevelRow = _gemLevelData[i].AsObject;
					
					if (row.first != null && inPreyID == row.first.id && gemLevelRow["first"]["type"].Value == "prey")
					{
						// Increments the stored count and reports the new total.
						accu = row.first.count + 1;
						row.first.count = accu;
						eaten = true;
						outFirst = true;
						outRowIndex = i;
					}
					
					if (row.second != null && inPreyID == row.second.id && gemLevelRow["second"]["type"].Value == "prey")
					{
						accu = row.second.count + 1;
						row.second.count = accu;
						eaten = true;
						outFirst = false;
						outRowIndex = i;
					}
				}
			}
			
			outAccumulated = accu;
			
			if (eaten == true)
			{
				if (PREY_EATEN != null) PREY_EATEN(this, EventArgs.Empty);
			}
		}
		else
		{
			outAccumulated = -1;
		}
	}
	
	public List<int> PreyIdList {
		get { return _preyIdList; }
	}
	
	public bool row3_CanCraftRow(int inRow)
	{
		return CanCraftRow(Convert3to5(inRow));
	}
	
	/// <summary>
	/// True when every present item holds at least its required count; a row with no items is
	/// always craftable.
	/// </summary>
	public bool CanCraftRow(int inRow)
	{
		bool result = true;
		
		GemLevelRowDataClass row = _progressData.rows[inRow];
		if (row.first != null && row.first.count < _gemLevelData[inRow]["first"]["count"].AsInt)
		{
			result = false;
		}
		
		if (result == true && row.second != null && row.second.count < _gemLevelData[inRow]["second"]["count"].AsInt)
		{
			result = false;
		}
		
		return result;
	}
	
	/// <summary>
	/// view index for the visible row, then the same view index for the hidden row.
	/// </summary>
	public void row3_CraftGem(int inRow)
	{
		CraftGem(Convert3to5(inRow));
		// Runs after the visible craft, so a gem credited by that craft already counts when the
		// hidden row's CanCraftRow check runs.
		CheckForCraftingHiddenRows(inRow);
	}
	
	/// <summary>
	/// inRow is a view index. Four rows: view 0 also crafts row 1. More rows: view 0 crafts row 1
	/// and view 1 crafts row 3. CraftGem does nothing if the hidden row lacks its ingredients.
	/// </summary>
	public void CheckForCraftingHiddenRows(int inRow)
	{
		int hiden = -1;

		if (length == 4 && inRow == 0)
		{
			hiden = 1;
		}
		else if (length > 4)
		{
			if (inRow == 0 || inRow == 1)
			hiden = (inRow == 0) ? 1 : 3;
		}
		
		if (hiden > 0)
			CraftGem(hiden);
	}
	
	public void CraftGem(int inRow)
	{
		if (CanCraftRow(inRow) == true)
		{
			// The craft is logged to the current session before counts change.
			GameClass.Obj.GameData.CurrentSession.AddAction("CRAFT|" + inRow);
			
			GemLevelRowDataClass row = _progressData.rows[inRow];
			if (row.first != null)
			{
				// Only the required amount is spent; any surplus stays in the count.
				row.first.count -= _gemLevelData[inRow]["first"]["count"].AsInt;
			}
			
			if (row.second != null)
			{
				row.second.count -= _gemLevelData[inRow]["second"]["count"].AsInt;
			}
			
			JSONClass resultData = _gemLevelData[inRow]["result"].AsObject;
			
			if (resultData["type"].Value == "portal")
			{
				// Crafting the portal only sets the crafted flag; it adds to no count.
				OnPortalCreated(resultData["id"].AsInt);
			}
			else
			{
				int item;
				int rowIndexx;
				// The crafted gem is added to the first row that takes that symbol as an
				// ingredient.
				FindCraftedGemTargetPoint(inRow, out item, out rowIndexx);

				if (item >= 0 && rowIndexx >= 0)
				{
					if (item == 0)
					{
						_progressData.rows[rowIndexx].first.count += 1;
						Common.OutputAppendText("_progressData rowIndex " + rowIndexx + ", first count+1 => " + _progressData.rows[rowIndexx].first.count, 524288u);
					}
					else
					{
						_progressData.rows[rowIndexx].second.count += 1;
						Common.OutputAppendText("_progressData rowIndex " + rowIndexx + ", second count+1 => " + _progressData.rows[rowIndexx].second.count, 524288u);
					}
				}
			}
		}
	}
	
	private void OnPortalCreated(int inPortalLevel)
	{
		_portalCrafted = true;
	}
	
	/// <summary>
	/// Runs the normal search, then rewrites a found target as a view position: view row 1 at level
	/// 1, otherwise view row 2, and item 0 only when view row 0 was crafted.
	/// </summary>
	public void row3_FindCraftedGemTargetPoint(int inRowCrafted, out int outItem, out int outRowIndex)
	{
		FindCraftedGemTargetPoint(Convert3to5(inRowCrafted), out outItem, out outRowIndex);
		
		if (outRowIndex >= 0)
		{
			outRowIndex = (_portalLevel == 1) ? 1 : 2;
		}
		
		if (outItem >= 0)
		{
			outItem = (inRowCrafted == 0) ? 0 : 1;
		}
	}
	
	public void FindCraftedGemTargetPoint(int inRowCrafted, out int outItem, out int outRowIndex)
	{
		outItem = -1;
		outRowIndex = -1;
		
		// Matching uses the item type and the symbol bits only, so colour is ignored; the first
		// match in row order wins, first before second.
		JSONClass resultObject = _gemLevelData[inRowCrafted]["result"].AsObject;
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == resultObject["type"].Value)
				&& (GemDataClass.GemSymbolFromID(ItemIDForRow(i, true)) == GemDataClass.GemSymbolFromID(resultObject["id"].AsInt)))
			{
				outItem = 0;
				outRowIndex = i;
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == resultObject["type"].Value)
				&& (GemDataClass.GemSymbolFromID(ItemIDForRow(i, false)) == GemDataClass.GemSymbolFromID(resultObject["id"].AsInt)))
			{
				outItem = 1;
				outRowIndex = i;
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds one to the first gem ingredient with the same symbol, in row order, without a
	/// craftability check and without raising PREY_EATEN.
	/// </summary>
	public void AwardBonusGem(int inGemId)
	{
		int symbol = GemDataClass.GemSymbolFromID(inGemId);
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(ItemIDForRow(i, true)) == symbol))
			{
				_progressData.rows[i].first.count += 1;
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(ItemIDForRow(i, false)) == symbol))
			{
				_progressData.rows[i].second.count += 1;
				break;
			}
		}
	}
	
	public bool row3_IsRowCompleted(int inRow)
	{
		return IsRowCompleted(Convert3to5(inRow));
	}
	
	/// <summary>
	/// A portal row is complete once the portal is crafted; a gem row is complete when the gems
	/// held, counted in units of its result symbol, reach the total needed for the portal chain.
	/// </summary>
	public bool IsRowCompleted(int inRow)
	{
		if (_gemLevelData[inRow]["result"]["type"].Value == "portal")
		{
			return PortalCrafted;
		}
		else
		{
			int gemForPortal = GemDataClass.GemSymbolFromID(_gemLevelData[inRow]["result"]["id"].AsInt);
			int haveForPortal = CountGemsHaveForPortal(gemForPortal);
			int requiredForPortal = CountGemsRequiredForPortal(gemForPortal);
			return (haveForPortal >= requiredForPortal);
		}
	}
	
	/// <summary>
	/// Count held for the first gem ingredient with this symbol; 0 if none.
	/// </summary>
	public int CountGemsHave(int inGemSymbol)
	{
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].first.id) == inGemSymbol)
			)
			{
				return _progressData.rows[i].first.count;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].second.id) == inGemSymbol)
			)
			{
				return _progressData.rows[i].second.count;
			}
		}
		
		return 0;
	}
	
	private int CountGemsRequired(int inGemSymbol)
	{
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].first.id) == inGemSymbol)
			)
			{
				return gemRow["first"]["count"].AsInt;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].second.id) == inGemSymbol)
			)
			{
				return gemRow["second"]["count"].AsInt;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Total of this symbol needed for the portal: its required count times the total for the gem
	/// it becomes. Example: 3 triangles make a square and 2 squares make the portal, so squares
	/// need 2 * 1 = 2 and triangles need 3 * 2 = 6. A symbol no row consumes gives 0.
	/// </summary>
	private int CountGemsRequiredForPortal(int inGemSymbol)
	{
		int gemRequired = 0;
		int gemForNextRequired = 0;
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].first.id) == inGemSymbol)
			)
			{
				gemRequired = gemRow["first"]["count"].AsInt;
				if (gemRow["result"]["type"].Value == "gem")
				{
					gemForNextRequired = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				}
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].second.id) == inGemSymbol)
			)
			{
				gemRequired = gemRow["second"]["count"].AsInt;
				if (gemRow["result"]["type"].Value == "gem")
				{
					gemForNextRequired = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				}
				break;
			}
		}
		
		int multiplier = 0;
		if (gemForNextRequired != 0)
		{
			multiplier = CountGemsRequiredForPortal(gemForNextRequired);
		}
		else
		{
			// The chain ends at a row whose result is not a gem, so its required count is used as
			// it is.
			multiplier = 1;
		}
		
		return gemRequired * multiplier;
	}
	
	/// <summary>
	/// Gems held of this symbol plus the gems of the next tier held, each converted back at this
	/// symbol's required count. Example: 1 triangle held, 1 square held, 3 triangles per square:
	/// squares give 1, triangles give 1 + 3 * 1 = 4.
	/// </summary>
	private int CountGemsHaveForPortal(int inGemSymbol)
	{
		int gemRequired = CountGemsRequired(inGemSymbol);
		int gemHave = CountGemsHave(inGemSymbol);
		int gemForNextRequired = 0;
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].first.id) == inGemSymbol)
				&& (gemRow["result"]["type"].Value == "gem")
			)
			{
				gemForNextRequired = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "gem")
				&& (GemDataClass.GemSymbolFromID(_progressData.rows[i].second.id) == inGemSymbol)
				&& (gemRow["result"]["type"].Value == "gem")
			)
			{
				gemForNextRequired = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				break;
			}
		}
		
		int multiplier = 0;
		if (gemForNextRequired != 0)
		{
			// A symbol with no gem result adds nothing for later tiers, so its multiplier stays 0.
			multiplier = CountGemsHaveForPortal(gemForNextRequired);
		}
		 
		return gemHave + (gemRequired * multiplier);
	}
	
	/// <summary>
	/// Prey still needed: the number of the result gem still missing for the portal, times the prey
	/// needed per craft, minus prey already held. Example: 6 needed, 4 held gives 2; 5 per craft
	/// with 3 held gives 2 * 5 - 3 = 7.
	/// </summary>
	public int CountPreysRemaining(int inPreyID)
	{
		if (PortalCrafted == true)
		{
			return 0;
		}
		
		int rowIndex = -1;
		int symbol = 0;
		int countReq = 0;
		int countHeld = 0;
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			GemLevelRowDataClass row = _progressData.rows[i];
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "prey")
				&& (row.first.id == inPreyID)
			)
			{
				rowIndex = i;
				symbol = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				countReq = gemRow["first"]["count"].AsInt;
				countHeld = row.first.count;
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "prey")
				&& (row.second.id == inPreyID)
			)
			{
				rowIndex = i;
				symbol = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				countReq = gemRow["second"]["count"].AsInt;
				countHeld = row.second.count;
				break;
			}
		}

		// A prey that is not in any row gives 0.
		if (rowIndex >= 0)
		{
			int havePortal = CountGemsHaveForPortal(symbol);
			int requiredPortal = CountGemsRequiredForPortal(symbol);
			int more = requiredPortal - havePortal;
			
			int remaining = (more * countReq) - countHeld;
			return remaining;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Prey held, counting crafted result gems as their prey cost: result gems held times prey per
	/// craft, plus prey still held.
	/// </summary>
	public int CountPreysHave(int inPreyID)
	{
		int rowIndex = -1;
		int symbol = 0;
		int countReq = 0;
		int countHeld = 0;
		
		for (int i = 0; i < _gemLevelData.Count; i++)
		{
			JSONClass gemRow = _gemLevelData[i].AsObject;
			GemLevelRowDataClass row = _progressData.rows[i];
			
			if ((gemRow.ContainsKey("first") == true) 
				&& (gemRow["first"]["type"].Value == "prey")
				&& (row.first.id == inPreyID)
			)
			{
				rowIndex = i;
				symbol = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				countReq = gemRow["first"]["count"].AsInt;
				countHeld = row.first.count;
				break;
			}
			
			if ((gemRow.ContainsKey("second") == true) 
				&& (gemRow["second"]["type"].Value == "prey")
				&& (row.second.id == inPreyID)
			)
			{
				rowIndex = i;
				symbol = GemDataClass.GemSymbolFromID(gemRow["result"]["id"].AsInt);
				countReq = gemRow["second"]["count"].AsInt;
				countHeld = row.second.count;
				break;
			}
		}

		if (rowIndex >= 0)
		{
			int havePortal = CountGemsHaveForPortal(symbol);
			int have = ((havePortal * countReq) + countHeld);
			return have;
		}
		
		return 0;
	}
	
	/// <summary>
	/// SEPARATOR_1 splits fields inside a saved entry and SEPARATOR_2 splits entries.
	/// </summary>
	private const char SEPARATOR_1 = '-';
	private const char SEPARATOR_2 = '^';
	
	private string _gemProgressDataToLoad;
	private bool _ready;
	
	private int _portalLevel;
	private bool _portalCrafted;
	private bool _portalOpened;
	
	/// <summary>
	/// Filled by LoadData from prey ingredients; OnPreyEaten checks it first.
	/// </summary>
	private List<int> _preyIdList;
	
	/// <summary>
	/// The level's recipe rows from GemsData; the source of required counts, types and results.
	/// </summary>
	private SimpleJSON.JSONArray _gemLevelData;
	
	/// <summary>
	/// Runtime rows matching _gemLevelData by index; holds active ids, counts and resolved results.
	/// </summary>
	private GemLevelDataClass _progressData;
	
}
