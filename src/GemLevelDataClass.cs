using System.Collections.Generic;

/// <summary>
/// The crafting progress of one portal level: one row per recipe row of GemsData, in its order.
/// </summary>
public class GemLevelDataClass
{
	public List<GemLevelRowDataClass> rows = new List<GemLevelRowDataClass>();

	public GemLevelDataClass(int inPortalLevel)
	{
	}
}
