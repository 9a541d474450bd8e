/*
 * Builds a display list of a card's skills as a JSON object keyed "0", "1" and so on, stored at
 * storeJs. A skill type of "pitching" takes skills from GetTableCha and levels from GetSkill; any
 * other type uses GetTableBat and GetSpecialSkill. Each skill found in Tables is copied and tagged
 * with its type, key and a level one above the stored value. The fields named in keys are then
 * rewritten with the matching format string.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetCardSkill:FsmStateAction {
		[RequiredField]
		public FsmString playerJs;

		public FsmString skillTypeJs;

		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;
		public FsmInt maxArray;

		public FsmString storeJs;

		public override void Reset() {
			playerJs = "/DB/";
			storeJs = "/JS/";
			skillTypeJs = "pitching";
			maxArray = 4;
		}

		public override void OnEnter() {
			JSONClass valueObj = (JSONClass)JsonPlaymaker.GetJsonFromKey(playerJs.Value, Fsm);

			// 카드 데이터
			PlayerData card = new PlayerData(valueObj);

			int index = 0;
			JSONClass returnObj = new JSONClass();
			string skillType = JsonPlaymaker.GetStringFromKey(skillTypeJs.Value, Fsm);
			JSONClass skillClass = (skillType == "pitching") ? card.GetTableCha()["skills"].AsObject : card.GetTableBat()["skills"].AsObject;

			if(skillClass != null) {
				foreach(KeyValuePair<string, JSONNode> skills in skillClass.Dict) {
					// 테이블 스킬이 없으면 패스
					JSONNode tableSkill = Tables.instance.GetSkill(skills.Key, skillType);
					if(tableSkill == null) continue;

					JSONClass json = new JSONClass();
					DMData.ReplaceJson(json, (JSONClass)tableSkill);
					json["type"] = skillType.ToString();
					json["key"] = skills.Key;
					json["lv"].AsInt = (skillType == "pitching") ? card.GetSkill(skills.Key) + 1 : card.GetSpecialSkill(skills.Key) + 1;

					for(int i = 0; i < keys.Length; i++) {
						string key = keys[i].Value;
						if(json.ContainsKey(key)) {
							int numberingFormat = 0;
							// Values that parse as int are passed to the format as numbers, so
							// numeric formats apply; for example, a level of 3 with format
							// "Lv.{0}" becomes "Lv.3".
							if(int.TryParse(json[key].Value, out numberingFormat)) {
								json[key] = string.Format(formats[i].Value, numberingFormat);
							} else {
								json[key] = string.Format(formats[i].Value, json[key].Value);
							}
						}
					}

					returnObj[index.ToString()] = json;
					index++;
				}
			}

			// Skills missing from Tables take no slot, since index only advances on an added
			// skill. The object is padded with false up to maxArray: with the default 4 and one
			// skill, keys "1" to "3" are false. Skills beyond maxArray are all kept.
			for(; index < maxArray.Value; index++) {
				returnObj[index.ToString()].AsBool = false;
			}

			JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, returnObj);

			Finish();
		}

		public override void OnExit() {
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
