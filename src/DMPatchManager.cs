/*
 * Keeps the locally stored assets in step with a remote server. On startup, Awake builds a PatchDB
 * of per-asset CRCs and resets it when the configured client version changes. PatchList downloads
 * the asset list, picks the entries whose CRC or JSON CRC differs from the recorded ones, and
 * reports the total size and group count. Patch then downloads each distinct group in turn and
 * unpacks it with WriteAsset, which writes files under localAssetPath and records the new CRCs.
 * PatchList must run before Patch, because Patch reads groupList and WriteAsset reads the static
 * assetList that PatchList fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

using DMSimpleJSON;
using static DMDelagate;

public class DMPatchManager : MonoBehaviour
{
	/// <summary>
	/// Parsed asset list from the last PatchListCheck download, keyed by file name. WriteAsset
	/// looks entries up here, so it stays null until a list has been fetched.
	/// </summary>
	public static JSONClass assetList = null;

	/// <summary>
	/// Holds expected CRC values per key in PatchDB.json and the set of patched files in
	/// PatchIs.json, both under localAssetPath. Changes stay in memory until Save.
	/// </summary>
	public class PatchDB
	{
		private JSONClass db;
		private string path;
		/// <summary>
		/// Static, so each new PatchDB replaces it with the contents of PatchIs.json.
		/// </summary>
		public static JSONClass isPatch = new JSONClass();
		public static JSONClass LoadPatch(string file)
		{
			string a = DMFile.ReadAllText(localAssetPath + file);
			// A missing or empty file yields an empty object instead of being parsed.
			return string.IsNullOrEmpty(a) ? new JSONClass() : JSONNode.Parse(a).AsObject;
		}
		public PatchDB (string path) 
		{
			this.path = path;

			string a = DMFile.ReadAllText(path + "PatchDB.json");
			if (string.IsNullOrEmpty(a))
			{
				db = new JSONClass();
			}
			else
			{
				db = JSONNode.Parse(a).AsObject;
			}

			isPatch = LoadPatch("PatchIs.json");
		}



		public void SetInt(string key, int value)
		{
			db[key] = value.ToString();
		}
		public void SetIsPatch(string key)
		{
			isPatch[key] = "true";
		}
		/// <summary>
		/// A value held in DMDataPrefs wins and is copied into db, so a key kept there overrides
		/// the file. Keys found in neither read as 0.
		/// </summary>
		public int GetInt(string key)
		{
			if (DMDataPrefs.HasKey (key))
			{
				db[key] = DMDataPrefs.GetInt (key).ToString();
			}
			return db.ContainsKey(key) ? db[key].AsInt : 0;
		}

		/// <summary>
		/// Resets the database to the CRCs of the assets shipped with the client. It deletes the
		/// downloaded asset list and clears every old key from DMDataPrefs and db. It then records
		/// crc for each asset, plus crcJson for the prefab, fbx, mat and meshSkin types.
		/// </summary>
		public void InitPatch(string crcPath,string crcJsonPath, JSONClass assetInfos)
		{
			DMFile.Delete(localAssetPath + "DMAssetList.json");

			DMAssetManager.instance.ReBuild(true);

			foreach (var item in db.Dict)
			{
				DMDataPrefs.DeleteKey(item.Key);
			}
			db = new JSONClass();
			isPatch = new JSONClass();

			foreach (var item in assetInfos.Dict)
			{
				string guid = item.Value["guid"].Value;
				string key = crcPath + guid;
				DMDataPrefs.DeleteKey(key);
				// CRCs are parsed as unsigned and stored as int, so large values wrap; for example
				// 4294967295 becomes -1. PatchListCheck applies the same cast, so the values still
				// compare equal.
				db[key].AsInt = (int)uint.Parse(item.Value["crc"].Value);
				string assetType = item.Value["type"].Value;
				if (assetType == "prefab" || assetType == "fbx" || assetType == "mat" || assetType == "meshSkin")
				{
					key = crcJsonPath + guid;
					if (DMDataPrefs.HasKey (key))
					{
						DMDataPrefs.DeleteKey(key);
					}
					db[key].AsInt = (int)uint.Parse(item.Value["crcJson"].Value);
				}
			}

			// Marks the client as freshly initialised until Save sets the flag back to "false".
			Tables.rootJson["platform"]["initClient"] = "true";
		}

		public void Save()
		{
			DMFile.WriteAllText(localAssetPath + "PatchDB.json", db.ToString());
			DMFile.WriteAllText(localAssetPath + "PatchIs.json", isPatch.ToString());

			Tables.rootJson["platform"]["initClient"] = "false";
		}
	}

	public enum eAssetType
	{
		none = -1,
		txt,
		json,
		png,
		wav,
		mp3,
		anim,
		custom,
		controller,
		mat,
		fbx,
		prefab,
		asset,
		meshSkin,
		exr,
		gif,
		max,
	};

	/// <summary>
	/// Walks the enum from none up to the value before max, comparing names. "max" and unknown
	/// strings both return none. For example, "png" matches on the fourth step.
	/// </summary>
	public static eAssetType Str2CommonType(string str)
	{
		eAssetType assetType = eAssetType.none;
		do
		{
			if (assetType.ToString () == str)
			{
				return assetType;
			}
		} while ((int)++assetType < (int)eAssetType.max);
		return eAssetType.none;
	}

	private static DMPatchManager _instance;
	public	string			patchUrl				= "http://203.0.113.82:8888/fb2datas/cur/";
	public static string crcPath;
	private string crcJsonPath;
	public int					maxTryCount				= 3;

	public bool					isWriteFile				= true;

	private PatchDB				patchDb;
	public CallbackString		PatchError				;
	public CallbackInt2			patchCallback			;

	private int					patch					;
	private int	patchCount						;

	private List<JSONNode>		patchList				= new List<JSONNode>();
	private List<string>		groupList				= new List<string>();

	/// <summary>
	/// Creates the DMPatch prefab from Resources when no instance exists. _instance is assigned in
	/// Awake, which Unity runs while the object is instantiated.
	/// </summary>
	public	static DMPatchManager	instance
	{
		get 
		{
			if (_instance == null)
			{
				DMScene.InstantiateOnScene(Resources.Load<GameObject>("DMPatch"));
			}
			return _instance; 
		}
	}

	public static string localAssetPath = DMString.persistentDataPath+Path.DirectorySeparatorChar;
	
	
	/// <summary>
	/// Order matters here: the CRC key prefixes and patchDb must be set before InitVersion uses
	/// them.
	/// </summary>
	void Awake ()
	{
		crcPath = "crc:";
		crcJsonPath = "crcJson:";
		Application.runInBackground = true;
		// A sleep timeout of -1 keeps the screen from dimming while downloads run.
		Screen.sleepTimeout = -1;		patchDb = new PatchDB(localAssetPath);
		_instance = this;


		DMDataPrefs.PlayerPrefsSaveConverter ();
		InitVersion();
	}

	/// <summary>
	/// Returns early when the stored clientVersion matches the table version. Otherwise it rebuilds
	/// the asset manager, resets patchDb to the shipped asset CRCs, stores the new version and
	/// saves, which discards CRCs recorded under an older client.
	/// </summary>
	void InitVersion()
	{
		string versionStr = Tables.rootJson["platform"]["version"].Value;
		string clientVersion = DMDataPrefs.GetString ("clientVersion", string.Empty);
		if (versionStr == clientVersion)
		{
			return;
		}
		DMAssetManager.instance.ReBuild (true);
		patchDb.InitPatch (crcPath, crcJsonPath, DMAssetManager.instance.GetAssetInfos());
		DMDataPrefs.SetString ("clientVersion", Tables.rootJson["platform"]["version"].Value);
		patchDb.Save ();
	}
	
	public void PatchDBSave (bool isDestroy)
	{
		DMPatchPrefs.Save ();
		patchDb.Save ();
		DMDataPrefs.Save ();
		if (isDestroy)
		{
			Destroy (gameObject);
		}
	}
	
	/// <summary>
	/// Stopping by name first makes a repeated call restart the check instead of running two
	/// copies. The new callbacks replace any earlier ones.
	/// </summary>
	public void PatchList (CallbackInt2 finishCallback, CallbackString errorCallback)
	{
		patchCallback = finishCallback;
		PatchError = errorCallback;
		StopCoroutine ("PatchListCheck");
		StartCoroutine ("PatchListCheck");
	}
	
	public void Patch (CallbackInt2 updateCallback, CallbackString errorCallback)
	{
		patchCallback = updateCallback;
		PatchError = errorCallback;
		StopCoroutine ("Patching");
		StartCoroutine ("Patching");
	}
	
	IEnumerator PatchListCheck ()
	{
		{
			// tryCount counts down, so with maxTryCount 3 at most three requests are made before
			// the error callback runs.
			int tryCount = maxTryCount;
			while (true)
			{
				string reqUrl = patchUrl+"DMGroupList.bytes"+DMWeb.AddRandomValue ("?");

				using (WWW _www = new WWW(reqUrl))
				{
					while (!_www.isDone)
					{
						yield return _www;
					}

					if (_www.error != null)
					{
						if (--tryCount > 0)
						{
							continue;
						}
						PatchError("NetError:" + _www.error);
						yield break;
					}

					// The list may arrive compressed. When decompression returns null, the raw
					// text is used.
					string assetListStr = DMFile.ReadUncompressAllText(_www.bytes);
					if (assetListStr == null)
		            {
		            	assetListStr = _www.text;
		            }
		            // The list is parsed only after it is saved to disk, so a write failure leaves
		            // assetList unchanged.
		            if (DMFile.WriteAllText(localAssetPath + "DMAssetList.json", assetListStr))
		            {
						assetList = JSONClass.Parse(assetListStr).AsObject;
		            }
		            else
		            {
						PatchError("WriteError");
						yield break;
		            }
				}
				break;
			}
		}

		if (assetList != null)
			foreach (var assetInfo in assetList.Dict)
			{
				JSONClass assetJson = assetInfo.Value.AsObject;

				string guid = (string)assetJson["guid"];
				// An asset is queued when its CRC differs from the recorded one. A key never
				// recorded reads as 0 and is queued as well.
				if (patchDb.GetInt(crcPath+guid) != (int)uint.Parse((string)assetJson["crc"]))
				{
					patchList.Add(assetInfo.Value);
					continue;
				}
				
				string type = (string)assetJson["type"];
				if (type == "prefab" || type == "fbx" || type == "mat" || type == "meshSkin")
				{
					if (patchDb.GetInt(crcJsonPath+guid) != (int)uint.Parse((string)assetJson["crcJson"]))
					{
						patchList.Add(assetInfo.Value);
						continue;
					}
				}
			}

		// Each group is downloaded as a whole, so its size counts once however many of its assets
		// changed. For example, three changed assets in one group of size 500 add 500 and one
		// group.
		int size = 0;
		foreach (var asset in patchList)
		{
			if (groupList.Contains(asset["group"].Value))
			{
				continue;
			}
			groupList.Add(asset["group"].Value);
			size += asset["groupSize"].AsInt;
		}
		
		patchCallback(size, groupList.Count);

		// There is nothing to download, so prefs are saved and the manager destroys itself.
		if (size == 0)
		{
			DMDataPrefs.Save ();
			Destroy (gameObject);
		}
	}
	

	
	/// <summary>
	/// Returns true only when path resolves strictly below localAssetPath. With root /data/, the
	/// path /data/abc passes, while /data/../abc and /data/ itself fail. Any exception during path
	/// resolution counts as outside.
	/// </summary>
	private static bool IsInsideAssetPath (string path)
	{
		try
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(localAssetPath) ? "." : localAssetPath);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(path);
			return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Reads a count, then for each entry a name, a length and compressed data. It writes the asset
	/// to localAssetPath plus its guid and records its CRCs, handling one entry per frame. On the
	/// first failure it sets isWriteFile false and stops.
	/// </summary>
	IEnumerator WriteAsset (BinaryReader reader)
	{
		isWriteFile = true;
		int count = reader.ReadInt32();
		
		for (int i = -1; ++i < count; )
		{
			string fileName = reader.ReadString();
			int length = reader.ReadInt32();
			byte[] data = reader.ReadBytes(length);
            
            JSONClass assetInfo = assetList[fileName].AsObject;
            string guid = (string)assetInfo["guid"];
            string type = (string)assetInfo["type"];
            
            string exportPath = localAssetPath + guid;
            if (string.IsNullOrEmpty(guid) || !IsInsideAssetPath(exportPath))
            {
				isWriteFile = false;
				break;
            }
            // For these types the uncompressed data holds two int32 lengths, then the asset bytes,
            // then its JSON. For example, lengths 100 and 20 put the asset at bytes 8 to 107 and
            // the JSON at 108 to 127.
            if (type == "prefab" || type == "fbx" || type == "mat")
            {
            	int offset = 0 ;
            	byte[] bytes = DMFile.Uncompress (data);
				int bufLen = BitConverter.ToInt32(bytes, offset);
				offset += 4;
				int jsonLen = BitConverter.ToInt32(bytes, offset);
				offset += 4;

				byte[] buf = new byte[bufLen];
				Array.Copy (bytes, offset, buf, 0, bufLen);
				if (!DMFileSecret.WriteAllBytes (exportPath, buf, guid))
				{
					isWriteFile = false;
					break;
				}
				offset += bufLen;

				patchDb.SetIsPatch(guid+".json");

				byte[] json = new byte[jsonLen];
				Array.Copy (bytes, offset, json, 0, jsonLen);
				if (!DMFile.WriteAllBytes (exportPath + ".json", json))
				{
					isWriteFile = false;
					break;
				}
            }
            else
            {
				if (!DMFileSecret.WriteAllBytes (exportPath, DMFile.Uncompress(data), guid))
				{
					isWriteFile = false;
					break;
				}
			}

			// CRCs are recorded only after the files are written, so an entry that fails keeps its
			// old CRC and is queued again by the next list check.
			if (assetInfo.ContainsKey("crcJson"))
			{
            patchDb.SetInt(crcJsonPath+guid, (int)uint.Parse((string)assetInfo["crcJson"]));
			}
            patchDb.SetInt(crcPath+guid, (int)uint.Parse((string)assetInfo["crc"]));
            patchDb.SetIsPatch(guid);
            
			data = null;

			yield return null;
		}

		if (patchCallback != null) 
			patchCallback (patch, patchCount);
		
	}

	/// <summary>
	/// Does the same work as the reader version but parses the downloaded buffer in place. The
	/// layout is an int32 count, then for each entry a one-byte name length (so names are at most
	/// 255 UTF-8 bytes), the name, an int32 data length and the data.
	/// </summary>
	IEnumerator WriteAsset (byte[] br)
	{
		int brOffset = 0;
		isWriteFile = true;
		int count = BitConverter.ToInt32(br, brOffset);
		brOffset += 4;

		for (int i = -1; ++i < count; )
		{
			int strLen = br[brOffset];
			++brOffset;

			string fileName = System.Text.Encoding.UTF8.GetString(br, brOffset, strLen);
			brOffset += strLen;
			int length = BitConverter.ToInt32(br, brOffset);
			brOffset += 4;
            
            JSONClass assetInfo = assetList[fileName].AsObject;
            string guid = (string)assetInfo["guid"];
            string type = (string)assetInfo["type"];
            string exportPath = localAssetPath + guid;
            if (string.IsNullOrEmpty(guid) || !IsInsideAssetPath(exportPath))
            {
				isWriteFile = false;
				break;
            }
            if (type == "prefab" || type == "fbx" || type == "mat")
            {
            	int offset = brOffset ;
            	int size = length;
            	// offset and size start as this entry's slice and are passed by reference. The
            	// returned buffer is then read from the resulting offset.
            	byte[] bytes = DMFile.Uncompress (br, brOffset, length, ref offset, ref size);
				int bufLen = BitConverter.ToInt32(bytes, offset);
				offset += 4;
				int jsonLen = BitConverter.ToInt32(bytes, offset);
				offset += 4;

				if (!DMFileSecret.WriteAllBytes (exportPath, bytes, guid, offset, bufLen))
				{
					isWriteFile = false;
					break;
				}
				offset += bufLen;

				patchDb.SetIsPatch(guid+".json");

				if (!DMFile.WriteAllBytes (exportPath + ".json", bytes, offset, jsonLen))
				{
					isWriteFile = false;
					break;
				}
            }
            else
            {
            	int offset = brOffset;
            	int size = length;
				if (!DMFileSecret.WriteAllBytes (exportPath, DMFile.Uncompress(br, brOffset, length, ref offset, ref size), guid, offset, size))
				{
					isWriteFile = false;
					break;
				}
			}
			// Moves past this entry's compressed data. This happens only after the entry has been
			// handled, so the next name is read from the right place.
			brOffset += length;

			if (assetInfo.ContainsKey("crcJson"))
			{
            patchDb.SetInt(crcJsonPath+guid, (int)uint.Parse((string)assetInfo["crcJson"]));
			}
            patchDb.SetInt(crcPath+guid, (int)uint.Parse((string)assetInfo["crc"]));
            patchDb.SetIsPatch(guid);

			yield return null;
		}
		if (patchCallback != null) 
			patchCallback (patch, patchCount);
		
	}
	
	/// <summary>
	/// Downloads the groups found by PatchListCheck one after another and reports progress through
	/// patchCallback. Each group is tried up to maxTryCount times. After the last network failure
	/// or any write failure, IsError stays true and the loop stops, so ReBuild(false) runs only
	/// when every group succeeded.
	/// </summary>
	IEnumerator Patching ()
	{
		patch = 0;
		patchCount = groupList.Count;

		if (patchCallback != null) 
			patchCallback (patch, patchCount);

		bool IsError  = false;
		while (patch < patchCount && !IsError)
		{
			string groupGuid = groupList[patch];
			// Assumed failed until the inner loop reaches its break at the end of a successful
			// group.
			IsError = true;
			int tryCount = 0;
			while (tryCount < maxTryCount)
			{
				string reqUrl = patchUrl + groupGuid+DMWeb.AddRandomValue ("?");

				using (WWW _www = new WWW(reqUrl))
				{
					while (!_www.isDone)
					{
						yield return _www;
					}
					if (_www.error != null)
		            {
						++tryCount;
		            	if (tryCount < maxTryCount)
						{
							continue;
						}
						PatchError(string.Format("NetError:{0}:{1}", groupGuid, _www.error));
						// tryCount now equals maxTryCount, so this continue ends the retry loop
						// with IsError still true.
						continue;
		            }
		            // Counted before writing, so the callback raised at the end of WriteAsset
		            // already includes this group.
		            ++patch;

					// Waits for the unpacking coroutine to finish before checking its result in
					// isWriteFile.
					yield return StartCoroutine (WriteAsset (_www.bytes));
					if (!isWriteFile)
					{
		            	PatchError("WriteError");
		            	break;
					}

					if (_www.assetBundle != null)
					{
						Debug.Log("_www.assetBundle.Unload(true)");
						_www.assetBundle.Unload(true);
					}
					_www.Dispose();
				}
				IsError = false;
				break;
			}
		}

		if (!IsError && DMAssetManager.instance != null)
		{
			DMAssetManager.instance.ReBuild (false);
		}
	}
}
