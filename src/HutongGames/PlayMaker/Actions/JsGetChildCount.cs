/*
 * Counts the children of the node at jsValue and stores the count as text at storeJs and as an int
 * in store; a missing node counts as 0.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetChildCount : FsmStateAction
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
			DMSimpleJSON.JSONNode jTemp = JsonPlaymaker.GetJsonFromKey(jsValue.Value, Fsm);
			int valueI = 0;
			if(jTemp != null)
			{
				valueI = jTemp.Count;
			}
			
			// An empty storeJs skips the JSON write, and store can still receive the count.
			if(!string.IsNullOrEmpty(storeJs.Value))
			{
				JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, valueI.ToString());
			}
			
			if (!store.IsNone)
			{
				store.Value = valueI;
			}

			
			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
