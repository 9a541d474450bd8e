/*
 * Builds a display "card" JSON object for one player or table entry and writes it to a JSON path.
 * OnUpdate calls the string overload of Key2Card, which picks the player entry and its
 * master-table row. It then calls the JSONClass overload, which merges the two, sums stats, merges
 * skills, optionally raises "lv" and adds a five-slot "stars" map. CardFormats finally rewrites
 * chosen fields through format strings. The static helpers are also called by FB2Js2CardDisplay,
 * FB2Js2CardDisplayArray and FB2Key2BonusDisplay.
 */
using System.Collections.Generic;
using UnityEngine;
using DMSimpleJSON;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2ID2CardDisplay : FsmStateAction
	{
		/// <summary>
		/// playerJs is a JSON path to the player record; valueKeyJs is resolved to the selector
		/// string that Key2Card switches on.
		/// </summary>
		public FsmString playerJs;
		public FsmString valueKeyJs;

		/// <summary>
		/// keys and formats are parallel arrays: formats[i] is applied to the card field named
		/// keys[i].
		/// </summary>
		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;

		public FsmBool isLvUp;
		public FsmString storeJs;
		/// <summary>
		/// When true, the action keeps running and rebuilds the card on each update instead of
		/// finishing after the first build.
		/// </summary>
		public bool everyFrame;

		public override void Reset()
		{
			playerJs = "/DB/user";
			valueKeyJs = "athlete";
			storeJs = "/JS/";
			keys = null;
			formats = null;
			everyFrame = false;
			isLvUp = true;
		}

		public override void OnEnter()
		{
			OnUpdate();
			if (!everyFrame) {
				Finish ();
			}
		}

		public override void OnUpdate()
		{
			JSONClass card = Key2Card (playerJs.Value, valueKeyJs.Value, isLvUp.Value, Fsm).AsObject;

			CardFormats (card, keys, formats);

			JsonPlaymaker.SetJsonFromKey (Fsm, storeJs.Value, card);
		}

		//汎用
		public static void CardFormats( JSONClass des, FsmString[] keys, FsmString[] formats ){
			for (int i = 0, iMax = keys.Length; i < iMax; i++) {
				string key = keys [i].Value;
				if (!des.ContainsKey (key)) {
					continue;
				}
				int num = 0;
				string formatText;
				// When parsing fails, num stays 0, so the MAX check below never triggers for
				// non-numeric text.
				if( int.TryParse( des[key].Value, out num ) ){
					formatText = string.Format (formats [i].Value, num);
				}else{
					formatText = string.Format (formats[i].Value, des[key].Value );
				}

				//マックスならMAX表示
				if ( key == "lv" && des.ContainsKey ("grade")) {
					string table = des ["table"].Value;
					int max = 0;
					if( table == "bat"){
						max = Tables.instance.upgradeJson [table] [des ["grade"].Value] ["lvMax"].AsInt - 1;
					} else {
						max = Tables.instance.upgradeJson [table] [des ["grade"].Value].Count;
					}
					if (num > max) {
						formatText = formatText.Replace( "LV", "MAX" );
					}
				}
				// The field is overwritten with the formatted string, so formatting the same card
				// twice applies the format to already formatted text.
				des [key] = formatText;
			}
		}

		//L2C共用関数
		public static JSONNode Key2Card( string playerJs, string valueKeyJs, bool IsLvUp, Fsm instID ){
			JSONClass src = JsonPlaymaker.GetJsonFromKey (playerJs, instID) as JSONClass;
			JSONClass srcTable = null;
			string key = JsonPlaymaker.GetStringFromKey (valueKeyJs, instID);
			string type = null;
			if (key == "athlete") {
				src = src ["characters"] [src ["athlete"].Value].AsObject;
				srcTable = Tables.rootJson ["characters"] [src ["id"].Value].AsObject;
				type = "character";
			} else if (key == "catcher") {
				src = src ["catchers"] [src ["catcher"].Value].AsObject;
				srcTable = Tables.rootJson ["catchers"] [src ["id"].Value].AsObject;
				type = "catcher";
			} else if (key == "bat") {
				string batKey = src ["characters"] [src ["athlete"].Value] ["bat"].Value;
				src = string.IsNullOrEmpty (batKey)? new JSONClass():src ["bats"] [batKey].AsObject;
				// src has already been replaced on the line above, so src["id"] here is the bat
				// entry's id.
				srcTable = string.IsNullOrEmpty (batKey)? new JSONClass():Tables.rootJson ["bats"] [src ["id"].Value].AsObject;
				type = "bat";
			} else {
				string[] splitKeys = key.Split( '/' );
				int max = splitKeys.Length;
				if ( max <= 1 ) {
					return null;
				}
				src = src[splitKeys[max - 2]][splitKeys[max - 1]].AsObject;
				srcTable = Tables.rootJson[splitKeys[max - 2]][src["id"].Value].AsObject;
				type = splitKeys[max - 2];
				// The table type is the collection name with its last character dropped, e.g.
				// "catchers" becomes "catcher".
				type = type.Substring (0, type.Length - 1);
			}
			JSONNode card = Key2Card (src, srcTable, IsLvUp);
			card ["table"] = type;

			return card;
		}

		//汎用共用関数
		public static JSONNode Key2Card( JSONClass src, JSONClass srcTable,  bool IsLvUp ){

			JSONClass card = new JSONClass();
			if (src != null) {
				foreach( KeyValuePair<string,JSONNode> p in src.Dict ){
					card [p.Key] = p.Value;
				}
			}

			foreach( KeyValuePair<string,JSONNode> p in srcTable.Dict ){
				card [p.Key] = p.Value;
			}
			if (src != null && src.ContainsKey ("stat")) {
				card ["stat"] = new JSONArray ();
				for (int statCounter = -1; ++statCounter < 4;) {
					card ["stat"] [statCounter].AsInt = src ["stat"] [statCounter].AsInt + srcTable ["stat"] [statCounter].AsInt;
				}
			}
			if ( src != null && src.ContainsKey("skills")) {
				card [ "skills" ] = new JSONClass();
				foreach( KeyValuePair<string,JSONNode> p in srcTable["skills"].AsObject.Dict ){
					card [ "skills" ] [p.Key] = p.Value;
				}
				foreach( KeyValuePair<string,JSONNode> p in src ["skills"].AsObject.Dict ){
					card [ "skills" ] [p.Key] = p.Value;
				}
			}

			// Stored back as a string one above the current value, e.g. "4" becomes "5".
			if ( IsLvUp && card.ContainsKey ("lv")) {
				card ["lv"] = ( card ["lv"].AsInt + 1).ToString ();
			}

			// Stars come from the table grade: grade 3 gives keys "0" to "2" as "true" and "3",
			// "4" as "false"; a grade above 5 gives only "true" entries up to the grade.
			JSONClass starDic = new JSONClass();
			int iMax = srcTable ["grade"].AsInt;
			int i = 0;
			for (; i < iMax; i++) {
				starDic [i.ToString ()] = "true";
			}
			for (; i < 5; i++) {
				starDic [i.ToString ()] = "false";
			}
			card ["stars"] = starDic;

			//attrが無いならfalse
			if (!card.ContainsKey ("attr")) {
				card ["attr"] = "false";
			}

			return card;
		}

		public override void OnExit()
		{
			// Drops this Fsm's entry from JsonPlaymaker.jsonList when the state is left.
			JsonPlaymaker.jsonList.Remove (Fsm);
		}
	}
}
