/*
 * Reads the text at jsValue, converts it to a bool, writes "True" or "False" to storeJs and, if
 * bound, to store, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetBool : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmBool store;
		
		/// <summary>
		/// Set in OnEnter so that OnExit calls jsonList.Remove only when this action actually
		/// entered.
		/// </summary>
		private Fsm instID;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			storeJs = "/JS/";
			store = new FsmBool {UseVariable = true};
			
			instID = null;
		}
		
		public override void OnEnter()
		{
			instID = Fsm;
			bool outB;
			string sG = JsonPlaymaker.GetStringFromKey(jsValue.Value, instID);
			// Example: "false" parses to false. "yes" fails to parse and becomes true because it
			// is non-empty. An empty or null string gives false.
			if(!bool.TryParse(sG, out outB))
			{
				outB = !string.IsNullOrEmpty(sG);
			}
			JsonPlaymaker.SetStringFromKey(instID, storeJs.Value, outB.ToString());
			
			if (!store.IsNone)
			{
				store.Value = outB;
			}

			Finish();
		}
		public override void OnExit()
		{
			if(instID != null)
				JsonPlaymaker.jsonList.Remove(instID);
			
			instID = null;
		}
	}
}
