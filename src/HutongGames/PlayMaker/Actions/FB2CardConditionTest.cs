/*
 * Tests the player's cards against a condition object and fires successEvent on the first match,
 * or failedEvent if nothing matches. The object at valueJs maps card keys to objects whose members
 * name a card field and list accepted values. Cards are found through FB2ID2CardDisplay.Key2Card,
 * and any card it returns null for is skipped.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	public class FB2CardConditionTest:FsmStateAction {
		[RequiredField]
		public FsmString valueJs;

		[RequiredField]
		public FsmString playerJs;

		public FsmEvent successEvent;

		public FsmEvent failedEvent;

		public override void Reset() {
			valueJs = string.Empty;
			playerJs = "/DB/user";
			successEvent = null;
			failedEvent = null;
		}

		// 플레이어 카드식 검사
		public override void OnEnter() {
			JSONNode value = JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm);
			foreach(KeyValuePair<string, JSONNode> key in value.AsObject.Dict) {
				JSONNode jsonEquip = FB2ID2CardDisplay.Key2Card(playerJs.Value, key.Key, true, Fsm);
				if(jsonEquip == null)
					continue;

				foreach(KeyValuePair<string, JSONNode> json in key.Value.AsObject.Dict) {
					string equip = jsonEquip[json.Key].Value;

					for(int i = 0; i < json.Value.Count; i++) {
						// Values are compared as strings, and the first equal one ends the whole
						// search.
						if(json.Value[i].Value == equip) {
							Fsm.Event(successEvent);
							return;
						}
					}
				}
			}

			Fsm.Event(failedEvent);
		}
	}
}
