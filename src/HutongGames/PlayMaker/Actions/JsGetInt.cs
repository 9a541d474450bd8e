/*
 * Parses the text at jsValue as an int and stores it as text at storeJs and, if bound, in store.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetInt : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmInt store;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			storeJs = "/JS/";
			store = new FsmInt {UseVariable = true};
		}
		
		public override void OnEnter()
		{
			int outI = 0;
			// int.TryParse accepts only integer text, so "12.5" or an empty string gives 0.
			int.TryParse(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm), out outI);
			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, outI.ToString());
			
			if (!store.IsNone)
			{
				store.Value = outI;
			}

			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
