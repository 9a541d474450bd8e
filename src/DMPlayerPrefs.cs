/*
 * Keeps two separate stores: keys prefixed with id and passed straight to DMDataPrefs, and
 * in-memory int and string dictionaries that can be bulk-filled from a BinaryReader. id starts
 * empty and nothing here changes it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class DMPlayerPrefs : MonoBehaviour
{
	/// <summary>
	/// Creates a GameObject carrying this component on first access and stores it here rather than
	/// in Awake.
	/// </summary>
	public static DMPlayerPrefs instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("DMPlayerPrefs", typeof(DMPlayerPrefs)).GetComponent<DMPlayerPrefs>();
			}
			return _instance;
		}
	}

	private static DMPlayerPrefs _instance = null;
	private string id = string.Empty;

	private Dictionary<string, int> intDatas = new Dictionary<string, int>();
	private Dictionary<string, string> strDatas = new Dictionary<string, string>();

	public int GetIntFromID(string key)
	{
		return DMDataPrefs.GetInt(id + key);
	}

	public string GetStringFromID(string key)
	{
		return DMDataPrefs.GetString(id + key);
	}

	public void SetIntFromID(string key, int val)
	{
		DMDataPrefs.SetInt(id + key, val);
	}
	
	public void SetStringFromID(string key, string val)
	{
		DMDataPrefs.SetString(id + key, val);
	}

	public void SaveFromID()
	{
		DMDataPrefs.Save();
	}
		
	public int GetMemInt(string key)
	{
		return intDatas.ContainsKey(key) ? intDatas[key] : 0;
	}
	
	/// <summary>
	/// A zero removes the key, so only non-zero values are held, and GetMemInt returns 0 either
	/// way.
	/// </summary>
	public void SetMemInt(string key, int val)
	{
		if (val != 0) {
			intDatas[key] = val;
		} else if (intDatas.ContainsKey(key)) {
			intDatas.Remove(key);
		}
	}

	/// <summary>
	/// Reads key/int pairs until the stream ends, overwriting matching keys and keeping the others;
	/// unlike the setter above, zeros read here are stored. A key with no value after it is
	/// dropped.
	/// </summary>
	public void SetMemInt(BinaryReader br)
	{
		try {
			while (true) {
				intDatas[br.ReadString()] = br.ReadInt32();
			}
		} catch (EndOfStreamException) {
		}
	}
	
	public string GetMemString(string key)
	{
		return strDatas.ContainsKey(key) ? strDatas[key] : string.Empty;
	}
	
	public void SetMemString(string key, string val)
	{
		if (!string.IsNullOrEmpty(val)) {
			strDatas[key] = val;
		} else if (strDatas.ContainsKey(key)) {
			strDatas.Remove(key);
		}
	}

	/// <summary>
	/// Reads key/value string pairs until the stream ends; empty values read here are stored,
	/// unlike with SetMemString.
	/// </summary>
	public void SetMemString(BinaryReader br)
	{
		try {
			while (true) {
				strDatas[br.ReadString()] = br.ReadString();
			}
		} catch (EndOfStreamException) {
		}
	}
}
