/*
 * Turns a user or enemy skill level into a weight by dividing it by 98. The weight is stored as a
 * string at storeJs and in store unless store is None.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetNormalSkillWeight:FsmStateAction {
		public enum Target {
			user,
			enemy,
		}

		public Target target;
		[RequiredField]
		public FsmString skillKeyJs;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmFloat store;

		#region implemented methods
		public override void Reset() {
			target = Target.user;
			skillKeyJs = "impactBatting";
			storeJs = "/JS/";
			store = new FsmFloat() { UseVariable = true };
		}

		public override void OnEnter() {
			string key = JsonPlaymaker.GetStringFromKey(skillKeyJs.Value, Fsm);
			PlayerData play = (target == Target.user) ? PlayerData.user : PlayerData.enemy;
			// The divisor is a float, so the result is not truncated: a level of 49 gives 0.5.
			float value = play.GetSkill(key) / 98f;

			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, value.ToString());
			if(!store.IsNone) store.Value = value;

			Finish();
		}
		#endregion
	}
}
