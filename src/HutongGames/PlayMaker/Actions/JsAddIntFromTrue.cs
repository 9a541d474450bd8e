/*
 * Runs once: increments a counter read from valueJs by one when the flag at jsBool matches
 * compare, then writes the counter to storeJs whether or not it changed.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsAddIntFromTrue : FsmStateAction
	{
		public enum eCompare
		{
			True,
			False
		}

		[RequiredField]
		public FsmString jsBool;

		public eCompare compare;

		[RequiredField]
		public FsmString valueJs;

		[RequiredField]
		public FsmString storeJs;

		public override void Reset()
		{
			jsBool = "/DB/";
			valueJs = "/JS/value";
			storeJs = "/JS/value";
			compare = eCompare.True;
		}

		public override void OnEnter()
		{
			bool b = false;
			// bool.TryParse accepts only "true" or "false" in any letter case, and anything else
			// counts as false. Example: flag "True", compare True and counter "4" give "5"; with
			// compare False the result is "4".
			bool.TryParse(JsonPlaymaker.GetStringFromKey(jsBool.Value, this.Fsm), out b);

			int n = 0;
			int.TryParse(JsonPlaymaker.GetStringFromKey(valueJs.Value, this.Fsm), out n);
			switch (compare)
			{
				case eCompare.True:
					if (b) n++;
					break;
				case eCompare.False:
					if (!b) n++;
					break;
			}

			JsonPlaymaker.SetStringFromKey(this.Fsm, storeJs.Value, n.ToString());

			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
