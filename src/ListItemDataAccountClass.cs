/*
 * Account row data parsed from one caret-separated string holding uid, dragon points, premium
 * currency and seconds since last played.
 */
using System;

public class ListItemDataAccountClass : ListItemDataBaseClass
{
	private string _uid = String.Empty;
	private string _dragonPoints;
	private string _premiumCurrency;
	private int _lastPlayedFromNowInSeconds;

	public ListItemDataAccountClass(string inData)
	{
		string[] splitString = inData.Split('^');
		// Any other field count leaves the defaults: an empty uid, null point and currency
		// strings, and 0 seconds.
		if (splitString.Length == 4)
		{
			_uid = splitString[0];
			_dragonPoints = splitString[1];
			_premiumCurrency = splitString[2];
			int delay;
			if (Int32.TryParse(splitString[3], out delay))
			{
				_lastPlayedFromNowInSeconds = delay;
			}
			else
			{
				// A seconds field that fails to parse falls back to 1.
				_lastPlayedFromNowInSeconds = 1;
			}
		}
	}

	public string DragonPoints
	{
		get { return _dragonPoints; }
	}

	public string PremiumCurrency
	{
		get { return _premiumCurrency; }
	}

	public int LastPlayedFromNowInSeconds
	{
		get { return _lastPlayedFromNowInSeconds; }
	}

	public string Uid
	{
		get { return _uid; }
	}
}
