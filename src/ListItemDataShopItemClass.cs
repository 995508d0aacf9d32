/*
 * Shop row data with public fields for id, label, price, duration, pattern index and data, price
 * label, collector and unlock flags, and an icon.
 */
using System;
using UnityEngine;

public class ListItemDataShopItemClass : ListItemDataBaseClass
{
	public String Id;
	public String Label;
	public int Price;
	public int Duration;
	public int Increase; //optional flag, to show formatted increase percentage
	public int PatternIndex;
	public uint PatternData;
	public float PriceLabel;
	public bool IsCollectorsPattern;
	public bool IsUnlocked;
	public Sprite Icon;
}
