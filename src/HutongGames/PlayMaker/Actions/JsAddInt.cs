/*
 * Adds a constant to an integer read from a path and writes the sum back as text, once or every
 * frame; OnExit drops the FSM's whole /JS/ store.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Add Json int")]
	public class JsAddInt : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;

		[RequiredField]
		public FsmInt value;

		public FsmString storeJs;

		public FsmInt store;

		public bool everyFrame;

		public override void Reset()
		{
			jsValue = "/DB/";
			value = 0;
			storeJs = "/JS/";

			everyFrame = false;
		}

		public override void OnEnter()
		{
			OnUpdate();
			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			int x = 0;
			// Unparsable or empty text leaves x at 0. Example: with "7" stored and value 3, "10"
			// is written.
			int.TryParse(JsonPlaymaker.GetStringFromKey(jsValue.Value, this.Fsm), out x);
			x += value.Value;
			JsonPlaymaker.SetStringFromKey(this.Fsm, storeJs.Value, x.ToString());
			if (!store.IsNone) store.Value = x;
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}

}
