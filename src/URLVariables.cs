/*
 * Holds query-string variables as a map from each key to a list of its values, so a key may
 * repeat. The constructor splits a string such as a=1&b=2&a=3 first on '&' and then on the first
 * '=', giving a → [1, 3] and b → [2]; values are not URL-decoded. The typed getters parse the
 * first value and give null or false when the key is missing or doesn't parse. The single-value
 * readers can throw when a key holds more than one value. wwwForm and ToString flatten the map and
 * write repeated keys with a [] suffix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URLVariables 
{
	public delegate void SetterDelegate(int value);
	public Dictionary<string, List<string>> data;
	
	public URLVariables(string source = null)
	{
		data = new Dictionary<string, List<string>>();
		
		if (source != null)
		{
			string[] parts = source.Split('&');
			
			foreach (string part in parts)
			{
				// The split limit of 2 keeps any later '=' inside the value, so "t=a=b" gives
				// "a=b"; a part with no '=' gets an empty value.
				string[] keyValue = part.Split(new char[]{'='}, 2);
				string value = keyValue.Length > 1 ? keyValue[1] : string.Empty;
				List<string> values = null;
				
				if (data.TryGetValue(keyValue[0], out values))
				{
					data[keyValue[0]].Add(value);
				}
				else
				{
					values = new List<string>();
					values.Add(value);
					data.Add(keyValue[0], values);
				}
			}
		}
    }
	
	public uint? checkSeq
	{
		// Reading throws when the key repeats, and assigning null removes the key.
		get { return getSingleUintValue("checkSeq", true); } 
		set { setSingleUintValue("checkSeq", value); }
	}
	
	public uint? seq
	{
		get { return getSingleUintValue("seq", true); } 
		set { setSingleUintValue("seq", value); }
	}
	
	public uint? getSingleUintValue(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		uint result;
		// A missing key gives TryParse a null string, which fails, so the result is null; negative
		// numbers also give null.
		if (UInt32.TryParse(getSingleValue(key, inThrowExceptionIfMultipleValuesFound), out result) == false)
		{
			return null;
		}
		else
		{
			return result;
		}
    }
	
	public int? getSingleIntValue(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		Int32 result;

		if (Int32.TryParse(getSingleValue(key, inThrowExceptionIfMultipleValuesFound), out result) == false)
		{
			return null;
		}
		else
		{
			return result;
		}
    }
	
	/// <summary>
	/// Always throws when the key holds more than one value.
	/// </summary>
	public bool tryGetSingleIntValue(string key, out int inResult)
	{
		if (Int32.TryParse(getSingleValue(key, true), out inResult) == false)
		{
			return false;
		}
		else
		{
			return true;
		}
    }
	
	public bool tryGetSingleBoolValue(string key, out bool inResult)
	{
		if (Boolean.TryParse(getSingleValue(key, true), out inResult) == false)
		{
			return false;
		}
		else
		{
			return true;
		}
    }
		
	/// <summary>
	/// Unlike getSingleValue, this always throws on more than one value and reports whether the key
	/// exists through its return value.
	/// </summary>
	public bool tryGetSingleValue (string key, out string inResult)
	{
		inResult = null;
		List<string> values = null;
		
		if (!data.TryGetValue(key, out values) || values.Count == 0)
		{
			return false;
		}
		
		if (values.Count > 1)
		{
			throw new Exception("URLVariables: Multiple values found in supposedly unique key (" + key + ")");
		}
		
		inResult = values[0];
		return true;
	}
	
	/// <summary>
	/// The delegate runs only when the value exists and parses.
	/// </summary>
	public bool tryGetSingleIntValue (string inKeyName, SetterDelegate inAssignValue)
	{
		int result;
		bool ret = tryGetSingleIntValue(inKeyName, out result);
		
		if (ret)
		{
			inAssignValue(result);
		}
		
		return ret;
	}
	
	public void setSingleUintValue(string key, uint? value, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		setSingleValue(key, value == null ? null : value.ToString());
    }
	
	public string getSingleValue(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		List<string> values = null;
		if (!data.TryGetValue(key, out values))
		{
			return null;
		}

		if (values.Count == 0)
		{
			return null;
		}
		
		if (inThrowExceptionIfMultipleValuesFound && values.Count > 1)
		{
			throw new Exception("URLVariables: Multiple values found in supposedly unique key (" + key + ")");
		}
		
		return values[0];
    }
	
	/// <summary>
	/// Null removes the whole key. Otherwise only the first value is replaced: a → [1, 3] set to
	/// "5" becomes [5, 3].
	/// </summary>
	public void setSingleValue(string key, string value)
	{
		List<string> values = null;
		if (value == null)
		{
			if (data.ContainsKey(key))
			{
				data.Remove(key);
			}
		}
		else if (data.TryGetValue(key, out values))
		{
			if (values.Count > 0)
			{
				values[0] = value;
			}
			else
			{
				data[key].Add(value);
			}
		}
		else
		{
			values = new List<string>();
			values.Add(value);
			data.Add(key, values);
		}
	}
	
	/// <summary>
	/// Returns the stored list itself, so changes to it change these variables.
	/// </summary>
	public List<string> getValues(string key, bool inThrowExceptionIfMultipleValuesFound = false)
	{
		List<string> values = null;
		
		if (!data.TryGetValue(key, out values))
		{
			return null;
		}
		
		return values;
	}
	
	public void setValues(string key, List<String> values)
	{
		data[key] = values;
	}
	
	public void AddField(string key, string value)
	{
		List<string> values = null;
		
		if (!data.TryGetValue(key, out values))
		{
			values = new List<string>();
			data.Add(key, values);
		}

		values.Add(value);
	}
	
	public WWWForm wwwForm
	{ 
		get
		{
			WWWForm ret = new WWWForm();
			
			foreach (KeyValuePair<string, List<string>> keyValue in data)
			{
				// Keys with empty lists are left out, and a → [1, 3] becomes the two fields a[]=1
				// and a[]=3.
				if (keyValue.Value.Count == 1)
				{
					ret.AddField(keyValue.Key, keyValue.Value[0], System.Text.Encoding.UTF8);
				}	
				else if (keyValue.Value.Count > 1)
				{
					foreach (string value in keyValue.Value) 
					{
						ret.AddField(keyValue.Key + "[]", value, System.Text.Encoding.UTF8);
					}
				}
			}
			
			return ret;
		}
	}
	
	public override string ToString ()
	{
		string ret = string.Empty;
		
		foreach (KeyValuePair<string, List<string>> keyValue in data)
		{
			if (keyValue.Value.Count == 1)
			{
				ret += keyValue.Key + " => " + keyValue.Value[0] + "\r\n";
			}	
			else if (keyValue.Value.Count > 1)
			{
				foreach (string value in keyValue.Value) 
				{
					ret += keyValue.Key + "[] => " + value + "\r\n";
				}
			}
		}
		
		return ret;
	}
}
