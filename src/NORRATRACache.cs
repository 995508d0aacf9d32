/*
 * The game's own file cache on the device, a folder under Application.persistentDataPath. The
 * in-house interstitial keeps its images here and WWWCacheLoader its downloaded server files.
 * Each entry is a file named by its key; its age is its last write time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class NORRATRACache
{
	private const string CACHE_FOLDER_NAME = "NORRATRACache";

	private static string CacheFolder
	{
		get
		{
			string folder = Path.Combine(Application.persistentDataPath, CACHE_FOLDER_NAME);
			Directory.CreateDirectory(folder);
			return folder;
		}
	}

	private static string PathFor(string inName)
	{
		return Path.Combine(CacheFolder, Path.GetFileName(inName));
	}

	/// <summary>
	/// Returns false when the file could not be written.
	/// </summary>
	public static bool WriteIntoNORRATRACache(string inName, byte[] inData)
	{
		try
		{
			File.WriteAllBytes(PathFor(inName), inData);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("NORRATRACache could not write " + inName + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Null when the entry is not cached.
	/// </summary>
	public static byte[] ReadFromNORRATRACache(string inName)
	{
		string path = PathFor(inName);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	/// <summary>
	/// The cached names that start with inPrefix, given without the prefix.
	/// </summary>
	public static string[] GetCachedFilenamesByPrefix(string inPrefix)
	{
		List<string> names = new List<string>();
		foreach (string path in Directory.GetFiles(CacheFolder, inPrefix + "*"))
		{
			names.Add(Path.GetFileName(path).Substring(inPrefix.Length));
		}
		names.Sort(StringComparer.Ordinal);
		return names.ToArray();
	}

	/// <summary>
	/// Null when the entry is missing or is not an image.
	/// </summary>
	public static Texture2D GenerateTexture2DFromCache(string inName)
	{
		byte[] data = ReadFromNORRATRACache(inName);
		if (data == null)
		{
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		return texture.LoadImage(data) ? texture : null;
	}

	/// <summary>
	/// Deletes the entries written more than inDays days ago; 0 deletes every entry.
	/// </summary>
	public static void ClearExpiredFilesInNORRATRACache(int inDays)
	{
		DateTime oldestKept = DateTime.UtcNow.AddDays(-inDays);
		foreach (string path in Directory.GetFiles(CacheFolder))
		{
			if (inDays == 0 || File.GetLastWriteTimeUtc(path) < oldestKept)
			{
				File.Delete(path);
			}
		}
	}
}
