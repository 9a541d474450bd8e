/*
 * Parses the text at jsValue as a float and stores it as text at storeJs and in store.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetFloat : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmFloat store;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			storeJs = "/JS/";
			// OnEnter reads store.IsNone, so store must be assigned in the action's settings.
			store = null;
		}
		
		public override void OnEnter()
		{
			float outF = 0f;
			// A failed parse leaves outF at 0. Both parsing and ToString use the current culture.
			float.TryParse(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm), out outF);
			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, outF.ToString());

			if (!store.IsNone)
			{
				store.Value = outF;
			}

			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
