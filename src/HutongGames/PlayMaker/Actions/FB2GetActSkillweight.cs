/*
 * Reads the current skill weight from the Hitter or Pitcher singleton, as target selects. It
 * writes the value as a string to the JSON path storeJs, and also to the float store unless store
 * is set to None.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetActSkillWeight:FsmStateAction {
		public enum Target {
			hitter,
			pitcher,
		}

		public Target target;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmFloat store;

		#region implemented methods
		public override void Reset() {
			target = Target.hitter;
			storeJs = "/JS/";

			store = new FsmFloat() { UseVariable = true };
		}

		public override void OnEnter() {
			float value = (target == Target.hitter) ? Hitter.instance.GetSkillWeight() : Pitcher.instance.GetSkillWeight();

			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, value.ToString());
			if(!store.IsNone) store.Value = value;

			Finish();
		}
		#endregion
	}
}
