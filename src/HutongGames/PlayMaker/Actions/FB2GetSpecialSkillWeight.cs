/*
 * Computes a special skill weight from an athlete JSON object. The weight is the skill level
 * divided by the number of entries in the skillUpgrade table. It is stored as a string at storeJs
 * and in store unless store is None.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetSpecialSkillWeight:FsmStateAction {
		[RequiredField]
		public FsmString athleteJs;
		public FsmString skillKeyJs;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmFloat store;

		#region implemented methods
		public override void Reset() {
			athleteJs = "/DB/play/user/athlete";
			skillKeyJs = "impactBatting";
			storeJs = "/JS/";
			store = new FsmFloat() { UseVariable = true };
		}

		public override void OnEnter() {
			float value = 0;

			JSONClass athlete = JsonPlaymaker.GetJsonFromKey(athleteJs.Value, Fsm).AsObject;
			string key = JsonPlaymaker.GetStringFromKey(skillKeyJs.Value, Fsm);

			// A missing skills object or key leaves the weight at 0; otherwise a level of 5 with
			// 10 upgrade entries gives 0.5.
			if(athlete.ContainsKey("skills") && athlete["skills"].AsObject.ContainsKey(key))
				value = athlete["skills"][key].AsFloat / Tables.instance.upgradeJson["skillUpgrade"].Count;

			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, value.ToString());
			if(!store.IsNone) store.Value = value;

			Finish();
		}
		#endregion
	}
}
