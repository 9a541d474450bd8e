/*
 * Picks a reward key for one league bonus slot and writes it as a string to the JSON path
 * storeKeyJs. The slot index comes from indexJs. It selects from the league's clearRole list when
 * tournamentClear is true, or from bonusRole otherwise. An entry without a where filter stores its
 * key as is. An entry with one treats the key as a JSON object, keeps the members that pass
 * Tables.instance.WhereIs, and picks one at random. OnExit removes this FSM's entry from
 * JsonPlaymaker.jsonList.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	public class FB2BonusIndex2Key:FsmStateAction {
		public FsmString leagueJs;

		public FsmString indexJs;

		public FsmString storeKeyJs;

		public override void Reset() {
			leagueJs = "/DB/league";
			indexJs = "0";
			storeKeyJs = "/JS/key";
		}

		public override void OnEnter() {
			int bonusIndex = DMData.toInt(JsonPlaymaker.GetStringFromKey(indexJs.Value, Fsm));
			JSONClass roleObj;

			JSONClass league = JsonPlaymaker.GetJsonFromKey(leagueJs.Value, Fsm).AsObject;
			if(league["tournamentClear"].AsBool) {
				roleObj = league["clearRole"][bonusIndex].AsObject;
			} else {
				roleObj = league["bonusRole"][bonusIndex].AsObject;
			}

			if(roleObj.ContainsKey("where")) {
				JSONClass where = roleObj["where"].AsObject;
				List<string> keyList = new List<string>();

				JSONClass keysObj = JsonPlaymaker.GetJsonFromKey(roleObj["key"].Value, Fsm).AsObject;
				foreach(KeyValuePair<string, JSONNode> key in keysObj.Dict) {
					if(Tables.instance.WhereIs(key.Value.AsObject, where)) {
						keyList.Add(key.Key);
					}
				}

				// Random.Range with ints excludes the upper bound, so Count 3 yields 0 to 2. With no
				// member matching, the store is left unchanged.
				if(keyList.Count > 0) {
					// The stored path is the key plus the chosen member, so key "/DB/item" and
					// member "a1" give "/DB/item/a1".
					string storeKey = string.Format("{0}/{1}", roleObj["key"].Value, keyList[Random.Range(0, keyList.Count)]);
					JsonPlaymaker.SetStringFromKey(Fsm, storeKeyJs.Value, storeKey);
				}
			} else {
				JsonPlaymaker.SetStringFromKey(Fsm, storeKeyJs.Value, roleObj["key"].Value);
			}

			Finish();
		}

		public override void OnExit() {
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
