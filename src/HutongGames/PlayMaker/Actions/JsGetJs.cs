/*
 * Copies the node at jsValue, or its child at index when index is set, to the key storeJs.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetJs : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		public FsmInt index;
		public FsmString storeJs;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			// UseVariable makes index None by default, so the whole node is copied unless a
			// variable is bound.
			index = new FsmInt {UseVariable = true};
			storeJs = "/JS/";
			instID = null;
		}
		
		/// <summary>
		/// Lets OnExit call jsonList.Remove only after OnEnter has recorded the Fsm.
		/// </summary>
		private Fsm instID;
		public override void OnEnter()
		{
			instID = Fsm;
			DMSimpleJSON.JSONNode jTemp = JsonPlaymaker.GetJsonFromKey(jsValue.Value, instID);
			if(jTemp == null)
			{
				Finish();
				return;
			}
			
			if(jTemp != null)
			{
				if(!index.IsNone)
				{
					jTemp = jTemp[index.Value];
				}
				
				JsonPlaymaker.SetJsonFromKey(instID, storeJs.Value, jTemp);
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
