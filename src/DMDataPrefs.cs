/*
DMDataPrefs クラス
概要：独自のPlayerPrefsを実装
*/
using UnityEngine;
using System.Text;
using DMSimpleJSON;

public class DMDataPrefs
{
    /// <summary>
    /// The whole store is held in memory; it is loaded on first access through json and written
    /// only by Save.
    /// </summary>
    private static JSONClass _json = null;

	private static void LoadDic()
    {
		string str = DMFile.ReadAllText(DMString.persistentDataPath + "/DMDataPrefs.json");
        // A missing or empty file starts an empty store.
        _json = string.IsNullOrEmpty(str) ? new JSONClass() : JSONNode.Parse(str).AsObject;
	}

    private static JSONClass json
    {
        get {
            if (_json == null) { LoadDic(); }
            return _json;
        }
    }

	public static bool HasKey(string key)
    {
        return json.ContainsKey (key);
	}
	
	/// <summary>
	/// DeleteKey and DeleteAll change only the in-memory copy; the file changes only when Save
	/// runs.
	/// </summary>
	public static bool DeleteKey(string key)
    {
        return json.RemoveKey(key);
	}
	
	public static void DeleteAll()
    {
        _json = new JSONClass();
	}

	public static void Save()
    {
        DMFile.WriteAllText (DMString.persistentDataPath + "/DMDataPrefs.json", json.ToString());
	}

	public static string GetString(string key)
    {
        return GetString (key, string.Empty);
    }
	
	public static string GetString(string key, string def)
    {
        // A present key returns its stored value even if empty; only an absent key returns def.
        return json.ContainsKey (key) ? json[key].Value : def;
	}
	
	public static void SetString(string key, string str)
    {
        json[key] = str;
	}
	
	public static int GetInt(string key)
    {
        return GetInt (key, 0);
    }
	
	public static int GetInt(string key, int def)
    {
        return json.ContainsKey (key) ? json[key].AsInt : def;
	}
	
	public static void SetInt(string key, int val)
    {
        // Numbers are stored as strings and parsed back by AsInt and AsFloat.
        json[key] = val.ToString();
	}
	
	public static float GetFloat(string key)
    {
        return GetFloat(key, 0.0f);
    }
	
	public static float GetFloat(string key, float def)
    {
        return json.ContainsKey (key) ? json[key].AsFloat : def;
	}
	
	public static void SetFloat(string key, float val)
    {
        json[key] = val.ToString();
	}


	/// <summary>
	/// Copies up to three slots ("slot0" to "slot2", keys id, name, lv, platform) from PlayerPrefs
	/// into this store. Nothing happens unless at least one slot has a non-empty id. Names are
	/// base64 text in PlayerPrefs; they are decoded here and re-encoded when stored.
	/// </summary>
	public static void PlayerPrefsSaveConverter()
	{
		JSONNode jsn = new JSONClass();
		bool IsSave = false;
		for(int i=0;i<3;i++)
		{
			string path = "slot" + i;
			jsn[path]["id"] = PlayerPrefs.GetString(path + "/id",string.Empty);
			if(!string.IsNullOrEmpty(jsn[path]["id"].Value))IsSave = true;

			try
			{
				jsn[path]["name"] = Encoding.UTF8.GetString(System.Convert.FromBase64String(PlayerPrefs.GetString(path + "/name",string.Empty)));
			}
			catch(System.Exception){}
			jsn[path]["lv"] = PlayerPrefs.GetString(path + "/lv",string.Empty);
			jsn[path]["platform"] = PlayerPrefs.GetString(path + "/platform",string.Empty);
		}
		
		
		
		if(!IsSave)return;

		//delete
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		//save
		for(int i=0;i<3;i++)
		{
			string path = "slot" + i;
			// Only slots with an id are written back.
			if(string.IsNullOrEmpty(jsn[path]["id"].Value))continue;

			SetString(path + "/id",jsn[path]["id"].Value);
			try
			{
				SetString(path + "/name",System.Convert.ToBase64String(Encoding.UTF8.GetBytes(jsn[path]["name"].Value)));
			}
			catch(System.Exception){}
			SetString(path + "/lv",jsn[path]["lv"].Value);
			SetString(path + "/platform",jsn[path]["platform"].Value);
		}
		// Writes the whole store, including keys set before this call.
		Save();
	}
}
