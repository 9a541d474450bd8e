/*
 * Resolves slash-prefixed string keys into reads and writes on two JSON stores: paths beginning
 * "/DB/" go to the shared Tables data, and "/JS/" paths go to a scratch JSONClass kept per Fsm in
 * jsonList. The string getters treat text that does not start with '/' as a literal. The key-based
 * accessors first apply the ".value" indirection, where the part before the last ".value" is
 * itself resolved and its text becomes the real key. Private walkers split the remaining path on
 * '/' and step through objects by name and arrays by parsed index.
 */
using DMSimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class JsonPlaymaker
{
	/// <summary>
	/// Keyed by Fsm instance, so each FSM has its own /JS/ data, and removing an entry discards all
	/// of that FSM's scratch data at once.
	/// </summary>
	public static Dictionary<HutongGames.PlayMaker.Fsm, JSONClass> jsonList = new Dictionary<HutongGames.PlayMaker.Fsm, JSONClass>();
	/// <summary>
	/// Returns the FSM's root and creates and registers an empty object on first use, whereas the
	/// path getters below return null or empty text when no store exists.
	/// </summary>
	public static JSONClass GetJson(HutongGames.PlayMaker.Fsm instID)
	{
		JSONClass ret;
		if (jsonList.ContainsKey(instID) == false)
		{
			ret = new JSONClass();
			jsonList[instID] = ret;
		}
		else
			ret = jsonList[instID];

		return ret;
	}

	static public string GetStringFromKey(string key, HutongGames.PlayMaker.Fsm instID)
	{
		// Literals pass through unchanged, so an action field can hold either a constant like "3"
		// or a path like "/DB/level".
		if (key.Length == 0 || key[0] != '/')
			return key;

		// Indirection example: "/JS/target.value" reads the string at /JS/target, say
		// "/DB/hero/hp", and that string is looked up next; anything after the last ".value" is
		// dropped.
		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		if (key.Contains("/DB/"))
		{
			// Substring(4) drops the four-character prefix, so "/DB/hero/hp" asks Tables for
			// "hero/hp"; a missing node reads as an empty string.
			JSONNode pJson = Tables.instance.GetData(key.Substring(4));
			return pJson != null ? pJson.Value : string.Empty;
		}
		else if (key.Contains("/JS/"))
		{
			return GetString(instID, key.Substring(4));
		}

		return key;
	}

	/// <summary>
	/// Applies only the ".value" indirection and returns the resulting key text without reading it,
	/// so "/DB/x" comes back unchanged while "/JS/k.value" returns what /JS/k holds.
	/// </summary>
	static public string CheckValueString(string key, HutongGames.PlayMaker.Fsm instID)
	{
		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		return key;
	}
	
	/// <summary>
	/// Returns true when the key was routed to a store and false for literals or other prefixes, in
	/// which case nothing is written.
	/// </summary>
	static public bool SetStringFromKey(HutongGames.PlayMaker.Fsm instID, string key, string value)
	{
		if (key.Length == 0 || key[0] != '/')
			return false;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		if (key.Contains("/DB/"))
		{
			Tables.instance.SetData(key.Substring(4), value);
			return true;
		}
		else if (key.Contains("/JS/"))
		{
			SetString(instID, key.Substring(4), value);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Also accepts "/JS" without the trailing slash. A key of four characters or fewer yields an
	/// empty path, and SetJson then only makes sure the FSM's store exists without storing value.
	/// </summary>
	static public bool SetJsonFromKey(HutongGames.PlayMaker.Fsm instID, string key, JSONNode value)
	{
		if (key.Length == 0 || key[0] != '/')
			return false;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		if (key.Contains("/DB/"))
		{
			Tables.instance.SetData(key.Substring(4), value);
			return true;
		}
		else if (key.Contains("/JS"))
		{
			SetJson(instID, key.Length >= 4 ? key.Substring(4) : string.Empty, value);
			return true;
		}

		return false;
	}

	static public JSONNode GetJsonFromKey(string key, HutongGames.PlayMaker.Fsm instID)
	{
		if (key.Length == 0 || key[0] != '/')
			return null;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		// A bare "/DB" or "/DB/" returns the whole Tables root. For /JS the store must already
		// exist, so an FSM that has written nothing gets null rather than a new object.
		if (key.Contains("/DB"))
		{
			return key.Length <= 4 ? Tables.rootJson : Tables.instance.GetData(key.Substring(4));
		}
		else if (key.Contains("/JS") && jsonList.ContainsKey(instID))
		{
			return key.Length <= 4 ? jsonList[instID] : GetJson(jsonList[instID], key.Substring(4));
		}
		else
			return null;
	}

	static public JSONNode GetJsonParentFromKey(string key, int depth, HutongGames.PlayMaker.Fsm instID)
	{
		if (key.Length == 0 || key[0] != '/')
			return null;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		// Each pass cuts off the last '/' segment: "/JS/a/b/c" with depth 1 becomes "/JS/a/b".
		// Depth must stay below the number of slashes, because Substring(0, -1) throws
		// ArgumentOutOfRangeException.
		int i = -1;
		while (++i < depth)
		{
			key = key.Substring(0, key.LastIndexOf('/'));
		}

		if (key.Contains("/DB/"))
		{
			return Tables.instance.GetData(key.Substring(4));
		}
		else if (key.Contains("/JS") && jsonList.ContainsKey(instID))
		{
			return key.Length <= 4 ? jsonList[instID] : GetJson(jsonList[instID], key.Substring(4));
		}
		return null;
	}

	static public void RemoveFromKey(string key, HutongGames.PlayMaker.Fsm instID)
	{
		if (key.Length == 0 || key[0] != '/')
			return;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		// The text before the last '/' names the container and the text after it names the entry,
		// so "/JS/list/2" removes entry 2 of /JS/list.
		idx = key.LastIndexOf('/');
		if (idx == -1)
			return;

		JSONNode pJson = GetJsonFromKey(key.Substring(0, idx), instID);
		if (pJson == null)
			return;

		key = key.Substring(idx + 1);

		// Arrays are addressed by position, so the segment is turned into an int; objects remove
		// by key name.
		if (pJson.GetType() == typeof(JSONArray))
		{
			pJson.Remove(DMData.toInt(key));
		}
		else
		{
			pJson.Remove(key);
		}
	}

	/// <summary>
	/// Returns the name of the key at position keyIndex in the object that the key resolves to.
	/// </summary>
	static public string GetJsonKey(string key, int keyIndex, HutongGames.PlayMaker.Fsm instID)
	{
		if (key.Length == 0 || key[0] != '/')
			return null;

		int idx = key.LastIndexOf(".value");
		if (idx != -1)
			key = GetStringFromKey(key.Substring(0, idx), instID);

		JSONClass pJson = GetJsonFromKey(key, instID).AsObject;

		return pJson.GetKey(keyIndex);
	}

	/// <summary>
	/// Walks all but the last segment, creating missing objects, then writes value at the leaf.
	/// Example: path "a/b" on an empty store yields {"a":{"b":value}}.
	/// </summary>
	static private void SetString(HutongGames.PlayMaker.Fsm instID, string path, string value)
	{
		if (jsonList.ContainsKey(instID) == false)
			jsonList[instID] = new JSONClass();

		JSONNode pJson = jsonList[instID];

		string[] split = path.Split(new char[] { '/' });
		int lenM1 = split.Length - 1;
		int i = -1;
		while (++i < lenM1)
		{
			string k = split[i];
			if (pJson as JSONArray != null)
			{
				// Array segments must be digits, because int.Parse throws FormatException
				// otherwise.
				pJson = pJson[int.Parse(k)];
			}
			else if (pJson.AsObject.ContainsKey(k))
			{
				// A plain string value in the way is replaced by an empty object so the walk can
				// continue, and the old value is lost.
				if (pJson[k].GetType() == typeof(JSONData))
				{
					var p = new JSONClass();
					pJson[k] = p;
					pJson = p;
				}
				else
					pJson = pJson[k];
			}
			else
			{
				var p = new JSONClass();
				pJson[k] = p;
				pJson = p;
			}
		}
		if (pJson as JSONArray != null)
		{
			pJson[int.Parse(split[lenM1])] = value;
		}
		else
			pJson[split[lenM1]] = value;
	}

	static private void SetJson(HutongGames.PlayMaker.Fsm instID, string path, JSONNode value)
	{
		if (jsonList.ContainsKey(instID) == false)
			jsonList[instID] = new JSONClass();

		// Unlike SetString, existing nodes on the way are followed as they are and not replaced.
		if (string.IsNullOrEmpty(path))
			return;

		JSONNode pJson = jsonList[instID];

		string[] split = path.Split(new char[] { '/' });
		int lenM1 = split.Length - 1;
		int i = -1;
		while (++i < lenM1)
		{
			string k = split[i];
			if (pJson as JSONArray != null)
			{
				pJson = pJson[int.Parse(k)];
			}
			else if (pJson.AsObject.ContainsKey(k))
			{
				pJson = pJson[k];
			}
			else
			{
				pJson = pJson[k] = new JSONClass();
			}
		}
		pJson[split[lenM1]] = value;
	}

	static private string GetString(HutongGames.PlayMaker.Fsm instID, string path)
	{
		// Without a store the result is empty; otherwise every segment, the last included, is
		// stepped through and the final node's Value is returned.
		if (jsonList.ContainsKey(instID) == false)
			return String.Empty;

		JSONNode pJson = jsonList[instID];

		string[] split = path.Split(new char[] { '/' });
		int i = -1;
		int len = split.Length;
		while (++i < len)
		{
			string k = split[i];
			if (pJson as JSONArray != null)
			{
				pJson = pJson[int.Parse(k)];
			}
			else
				pJson = pJson[k];
		}
		return pJson.Value;
	}

	/// <summary>
	/// Follows the same walk as GetString but returns the node itself, so callers can cast it to
	/// JSONArray or JSONClass.
	/// </summary>
	static private JSONNode GetJson(JSONNode json, string path)
	{
		string[] split = path.Split(new char[] { '/' });
		int i = -1;
		int len = split.Length;
		while (++i < len)
		{
			string k = split[i];
			if (json as JSONArray != null)
			{
				json = json[int.Parse(k)];
			}
			else
				json = json[k];
		}
		return json;
	}

	/// <summary>
	/// Returns null rather than creating a store when the FSM has none.
	/// </summary>
	static public JSONNode GetJson(HutongGames.PlayMaker.Fsm instID, string path)
	{
		return jsonList.ContainsKey(instID) ? GetJson(jsonList[instID], path) : null;
	}
}
