/*
 * Tests whether a JSON object read through JsonPlaymaker has a given key, whose name is resolved
 * through valueJs. It sends isFind or isNotFind and writes "True" or "False" under storeJs. OnExit
 * removes the FSM from JsonPlaymaker.jsonList.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsFindKey : FsmStateAction
	{
		[RequiredField]
		public FsmString jsNode;
		
		public FsmString valueJs;
		
		public FsmString storeJs;
		
		public FsmEvent isFind;
		
		public FsmEvent isNotFind;
		
		public override void Reset()
		{
			jsNode = "/DB/";
			valueJs = "/JS/";
			isFind = null;
			isNotFind = null;
		}

		public override void OnEnter()
		{
            // A missing value, or a JSON array, fails the cast, so it only sends isNotFind and
            // stores no result.
            JSONClass node = JsonPlaymaker.GetJsonFromKey(jsNode.Value, Fsm) as JSONClass;
            if (node == null)
            {
                this.Fsm.Event(isNotFind);
                Finish();
                return;
            }
            bool b = node.ContainsKey(JsonPlaymaker.GetStringFromKey(valueJs.Value, Fsm));
            // The event is sent before the result string is written.
            Fsm.Event(b ? isFind : isNotFind);
            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, b.ToString());
			
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
