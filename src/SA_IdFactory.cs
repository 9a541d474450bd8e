/*
 * Hands out numeric ids kept in PlayerPrefs, so the counter survives restarts, and random
 * eight-character strings drawn from uppercase letters and digits.
 */
using UnityEngine;
using System;
using System.Linq;

public class SA_IdFactory  {
	
	private const string PP_ID_KEY = "SA_IdFactory_Key";
	
	
	public static int NextId {
		get {
			// The first call ever yields 1; later calls read the stored value and add one (stored
			// 7 gives 8), and the new value is saved back.
			int uid = 1;
			if(PlayerPrefs.HasKey(PP_ID_KEY)) {
				uid = PlayerPrefs.GetInt(PP_ID_KEY);
				uid++;
			}
			
			PlayerPrefs.SetInt(PP_ID_KEY, uid);
			return uid;
		}
	}
	
	private static System.Random random = new System.Random();

	public static string RandomString {
		get {
			string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			// One generator for all calls, so calls in quick succession give different strings.
			string result = new string(Enumerable.Repeat(_chars, 8).Select(s => s[random.Next(s.Length)]).ToArray());
			return result;
		}
    }
}
