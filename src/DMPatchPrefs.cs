/*
 * Stores string and integer settings in DMPatchPrefs.json under the persistent data path. The file
 * is loaded on first access, and changes are kept in memory until Save.
 */
using UnityEngine;

using DMSimpleJSON;

public class DMPatchPrefs
{
	static JSONClass _json = null;
	static void LoadDic()
	{
		string a = DMFile.ReadAllText (DMString.persistentDataPath + "/DMPatchPrefs.json");
		_json = string.IsNullOrEmpty (a) ? new JSONClass () : JSONNode.Parse (a).AsObject;
	}
	
	static JSONClass json
	{
		get
		{
			if (_json==null)
			{
				LoadDic();
			}
			return _json;
		}
	}

	/// <summary>
	/// Writes only if the file was loaded, so a Save with no prior access leaves the file
	/// untouched.
	/// </summary>
	public static void Save()
	{
		if (_json!=null)
		{
			DMFile.WriteAllText (DMString.persistentDataPath + "/DMPatchPrefs.json", json.ToString ());
		} 
	}
	
	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static string GetString(string key,  string def)
	{
		return json.ContainsKey (key) ? json[key].Value : def;
	}
	public static void SetString(string key, string str)
	{
		json[key] = str;
	}
	
	/// <summary>
	/// Missing keys read as 0.
	/// </summary>
	public static int GetInt(string key)
	{
		return json.ContainsKey (key) ? json[key].AsInt : 0;
	}
	
	public static void SetInt(string key, int val)
	{
		json[key] = val.ToString ();
	}	
}
