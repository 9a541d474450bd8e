/*
 * Charges gold for the enabled buff items item00 to item04 and saves their on/off flags. Because
 * IsLoad is static, the flags load from DMDataPrefs only on the first run in the process. The
 * remaining gold is written to storeJs. OnExit removes this Fsm from JsonPlaymaker.jsonList.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	public class FB2SetGoldCheckBuffItem : FsmStateAction
	{
		public FsmString playerJs;
		
		public FsmString storeJs;
		
		public static bool IsLoad = false;

		public override void Reset()
		{	
			playerJs = "/DB/user";
			storeJs = "/DB/user/fin/gold";
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			JSONClass pJson = playerJs.Value.GetJsonFromKey(Fsm).AsObject;
			int gold = pJson["gold"].AsInt;
			JSONNode item = pJson["item"];
			
			if (!IsLoad) {
				for (int i = -1; ++i < 5;) {
					string buffKey = "item0" + i;
					item[buffKey] = DMDataPrefs.GetString("buff/" + buffKey, "false");
				}
				IsLoad = true;
			}
			
			JSONNode itemArray = Tables.instance.GetData("item");
			// Buffs are charged in key order. A buff is skipped when the player's own value for
			// that key is positive, and one the player cannot afford is switched off. Example:
			// gold 100 with prices 60 and 50 leaves 40 and disables item01.
			for (int i = -1; ++i < 5;) {
				string buffKey = "item0" + i;
				if (pJson[buffKey].AsInt > 0)
					continue;
				
				if (!item[buffKey].AsBool)
					continue;
				
				int price = itemArray[buffKey]["price"]["value"].AsInt;
				if (gold < price) {
					item[buffKey].AsBool = false;
				}else {
					gold -= price;
				}
			}
			
			for (int i = -1; ++i < 5;) {
				string buffKey = "item0" + i;
				DMDataPrefs.SetString("buff/" + buffKey, item[buffKey].Value);
			}
			
			JsonPlaymaker.SetStringFromKey (Fsm, storeJs.Value, gold.ToString());
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove (Fsm);
		}
	}
}
