/*
 * Builds one card object from a JSON path and stores it. If valueJs resolves to a JSON object,
 * that player record is merged with its master-table row picked by a player* cardType. Otherwise
 * the resolved string is used as a table ID for a table* cardType. Stars, the "table" type and
 * formatted fields follow, with formatting done by FB2ID2CardDisplay.CardFormats. The cardType
 * must match what valueJs holds, because the other branch's cases leave srcTable unset.
 */
using System.Collections.Generic;
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2Js2CardDisplay : FsmStateAction
	{
		public enum eCardType {
			playerCharacter,
			playerBat,
			playerCatcher,
			tableCharacterID,
			tableCatcherID,
			tableBatID
		}
		public eCardType cardType;
		public FsmString valueJs;

		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;

		public FsmBool isLvUp;
		public FsmString storeJs;

		public override void Reset()
		{
			cardType = eCardType.playerCharacter;
			valueJs = "/DB/";
			storeJs = "/JS/";
			keys = null;
			formats = null;
			isLvUp = true;
		}

		public override void OnEnter()
		{
			JSONClass src = new JSONClass ();
			JSONClass srcTable = null;
			string tableType = null;
			JSONClass PlayerDB = JsonPlaymaker.GetJsonFromKey (valueJs.Value, Fsm) as JSONClass;

			if (PlayerDB != null) {
				foreach (KeyValuePair<string,JSONNode> p in PlayerDB.Dict) {
					src[p.Key] = p.Value;
				}
				// The lv bump happens before the table merge, so an "lv" field in the table row
				// would replace the raised value.
				if (isLvUp.Value && src.ContainsKey("lv")) {
					src["lv"] = (src["lv"].AsInt + 1).ToString();
				}

				switch (cardType){
				case eCardType.playerCharacter:
					srcTable = Tables.instance.chaJson [PlayerDB ["id"].Value].AsObject;
					tableType = "character";
					break;
				case eCardType.playerBat:
					srcTable = Tables.instance.batJson [PlayerDB ["id"].Value].AsObject;
					tableType = "bat";
					break;
				case eCardType.playerCatcher:
					srcTable = Tables.instance.catcherJson [PlayerDB ["id"].Value].AsObject;
					tableType = "catcher";
					break;
				}
			} else {
				string ID = JsonPlaymaker.GetStringFromKey(valueJs.Value, Fsm );
				switch (cardType){
				case eCardType.tableCharacterID:
					srcTable = Tables.instance.chaJson [ID].AsObject;
					tableType = "character";
					break;
				case eCardType.tableBatID:
					srcTable = Tables.instance.batJson [ID].AsObject;
					tableType = "bat";
					break;
				case eCardType.tableCatcherID:
					srcTable = Tables.instance.catcherJson [ID].AsObject;
					tableType = "catcher";
					break;
				}
			}

			// Table fields overwrite player fields on shared keys; only "stat" is recomputed
			// afterwards from both sources.
			foreach( KeyValuePair<string,JSONNode> p in srcTable.AsObject.Dict ){
				src[p.Key] = p.Value;
			}

			// Element-wise sum of the first four stats, e.g. player [1,0,2,0] plus table
			// [10,5,5,5] gives [11,5,7,5].
			if (PlayerDB != null && PlayerDB.ContainsKey ("stat")) {
				src ["stat"] = new JSONArray ();
				for (int statCounter = -1; ++statCounter < 4;) {
					src ["stat"][statCounter].AsInt = PlayerDB ["stat"][statCounter].AsInt + srcTable["stat"][statCounter].AsInt;
				}
			}

			//星数
			JSONClass starDic = new JSONClass();
			// Grade is read from the merged object, so the table row's grade wins over the
			// player's.
			int iMax = src ["grade"].AsInt;
			int i = 0;
			for (; i < iMax; i++) {
				starDic [i.ToString ()] = "true";
			}
			for (; i < 5; i++) {
				starDic [i.ToString ()] = "false";
			}
			src ["stars"] = starDic;

			//ここでタイプ格納
			src ["table"] = tableType;

			//フォーマット
			FB2ID2CardDisplay.CardFormats (src, keys, formats);

			JsonPlaymaker.SetJsonFromKey (Fsm, storeJs.Value, src );

			Finish ();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove (Fsm);
		}
	}
}
