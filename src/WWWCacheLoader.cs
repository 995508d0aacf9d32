/*
 * Loads the server's data files by name. The cache table from the connect reply
 * (clientVersions: file name -> { "url": path under the CDN root, "hash": md5 of the current
 * copy }) says where each file lives and what it must hash to. A cached copy with that hash is
 * used without a download; otherwise the file is downloaded (with retries and a timeout per
 * attempt) and cached. When the download fails or does not match the hash, an older cached copy
 * is handed over as ERROR_HASH_MISMATCH, which callers accept as usable.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;

public static class WWWCacheLoader
{
	public enum FileLoadOutcome
	{
		SUCCESSFUL_DOWNLOAD,
		ERROR_HASH_MISMATCH,
		ERROR_FAILED_TO_RETRIEVE_URL_AND_HASH,
		ERROR_DOWNLOAD_FAILED
	}

	public delegate void FileLoadCompleteHandler(string inFilename, byte[] inBytes, FileLoadOutcome inOutcome, string inMsg);

	private const string CACHE_PREFIX = "server_file_";

	private class CacheTableEntry
	{
		public string Url;
		public string Hash;
	}

	private static readonly Dictionary<string, CacheTableEntry> _cacheTable = new Dictionary<string, CacheTableEntry>();

	public static void ProcessCacheTableData(JSONClass inClientVersions)
	{
		_cacheTable.Clear();
		if (inClientVersions == null)
		{
			return;
		}
		foreach (KeyValuePair<string, JSONNode> file in inClientVersions)
		{
			CacheTableEntry entry = new CacheTableEntry();
			string url = file.Value["url"].Value;
			entry.Url = url.Contains("://") ? url : ServerInterfaceClass.RootCDN_URL + url;
			entry.Hash = file.Value["hash"].Value;
			_cacheTable[file.Key] = entry;
		}
	}

	public static void LoadFromCacheOrDownload(string inFilename, FileLoadCompleteHandler inCallback, int inMaxAttempts = 3, float inSecondsPerAttempt = 20f)
	{
		CacheTableEntry entry;
		if (!_cacheTable.TryGetValue(inFilename, out entry))
		{
			inCallback(inFilename, null, FileLoadOutcome.ERROR_FAILED_TO_RETRIEVE_URL_AND_HASH, "No url and hash for " + inFilename + " in the cache table");
			return;
		}

		byte[] cached = NORRATRACache.ReadFromNORRATRACache(CACHE_PREFIX + inFilename);
		if (cached != null && Hash(cached) == entry.Hash)
		{
			inCallback(inFilename, cached, FileLoadOutcome.SUCCESSFUL_DOWNLOAD, "from cache");
			return;
		}

		URLLoader loader = URLLoader.Make(entry.Url, inMaxAttempts, inSecondsPerAttempt, null, false);
		loader.LoadSucceededEvent += delegate
		{
			byte[] downloaded = loader.www.downloadHandler.data;
			if (Hash(downloaded) == entry.Hash)
			{
				NORRATRACache.WriteIntoNORRATRACache(CACHE_PREFIX + inFilename, downloaded);
				inCallback(inFilename, downloaded, FileLoadOutcome.SUCCESSFUL_DOWNLOAD, entry.Url);
			}
			else
			{
				inCallback(inFilename, cached != null ? cached : downloaded, FileLoadOutcome.ERROR_HASH_MISMATCH, "Hash mismatch for " + entry.Url);
			}
		};
		loader.LoadFailedEvent += delegate
		{
			if (cached != null)
			{
				inCallback(inFilename, cached, FileLoadOutcome.ERROR_HASH_MISMATCH, "Download of " + entry.Url + " failed (" + loader.LastError + "), using the cached copy");
			}
			else
			{
				inCallback(inFilename, null, FileLoadOutcome.ERROR_DOWNLOAD_FAILED, "Download of " + entry.Url + " failed: " + loader.LastError);
			}
		};
		loader.Load();
	}

	private static string Hash(byte[] inBytes)
	{
		using (MD5 md5 = MD5.Create())
		{
			return BitConverter.ToString(md5.ComputeHash(inBytes)).Replace("-", string.Empty).ToLowerInvariant();
		}
	}
}
