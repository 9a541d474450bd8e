/*
 * Fetches the name of the key at position index within the node at jsValue and stores it at
 * storeJs.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetKey : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		public FsmInt index;
		public FsmString storeJs;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			index = 0;
			storeJs = "/JS/";
		}
		
		public override void OnEnter()
		{
			string valueS = JsonPlaymaker.GetJsonKey(jsValue.Value, index.Value, Fsm);
			
			// An empty or null name writes nothing, leaving storeJs with its previous content.
			if(!string.IsNullOrEmpty(valueS))
			{
				JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, valueS);
			}
			
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
