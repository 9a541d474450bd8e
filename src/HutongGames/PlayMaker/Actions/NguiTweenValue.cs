/*
 * Reads the current value of a TweenValue, thisVlaue, into a float variable and, when storeJs is
 * set, also stores it as a string under that JSON key. OnEnter samples once through OnUpdate and
 * finishes unless everyFrame keeps it sampling.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("NGUI")]
	public class NguiTweenValue : FsmStateAction {
		[RequiredField]
		public TweenValue twValue;
        public FsmString storeJs;
        [UIHint(UIHint.Variable)]
		public FsmFloat store;
		public bool everyFrame;

		public override void Reset()
		{
			twValue = null;
            // Starts as None, so no JSON write happens unless a key is configured.
            storeJs = new FsmString { UseVariable = true };
			store = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			OnUpdate ();
			if (!everyFrame) {
				Finish ();
			}
		}

		public override void OnUpdate()
		{
            if (!storeJs.IsNone)
            {
                JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, twValue.thisVlaue.ToString());
            }

			if (!store.IsNone) {
				store.Value = twValue.thisVlaue;
			}
		}
	}
}
