/*
 * Sums a card's stats at indexes 0 to 3, starting at PlayerData.eStat.power. One part comes from
 * the card object at valueJs. The other, if the source object exists, comes from its entry keyed
 * by the card's id. The totals are stored at storeJs as a JSON array of strings.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("ÇÑ±Û ÀÔ·Â Å×½ºÆ®")]
	public class FB2GetCardStat:FsmStateAction {
		[RequiredField]
		public FsmString sourceJs;

		[RequiredField]
		public FsmString valueJs;

		public FsmBool zeroToFalse;

		public FsmString storeJs;

		public override void Reset() {
			sourceJs = string.Empty;
			valueJs = "/DB/";
			storeJs = "/JS/";
			zeroToFalse = false;
		}

		public override void OnEnter() {
			JSONClass sourceObj = (JSONClass)JsonPlaymaker.GetJsonFromKey(sourceJs.Value, Fsm);
			JSONClass valueObj = (JSONClass)JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm);
			JSONArray result = new JSONArray();

			if(sourceObj != null) {
				sourceObj = sourceObj[valueObj["id"].Value].AsObject;
			}

			for(PlayerData.eStat i = PlayerData.eStat.power; (int)i <= 3; i++) {
				int stat = 0;
				if(sourceObj != null) {
					stat += sourceObj["stat"][(int)i].AsInt;
				}
				if(valueObj.ContainsKey("stat")) {
					stat += valueObj["stat"][(int)i].AsInt;
				}

				// With zeroToFalse set, a total of 0 is stored as "false" rather than "0", so 0 +
				// 0 gives "false" while 2 + 0 gives "2".
				if(zeroToFalse.Value && stat == 0) {
					result[(int)i] = "false";
				} else {
					result[(int)i] = stat.ToString();
				}
			}

			JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, result);

			Finish();
		}

		public override void OnExit() {
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
