/*
 * Reads the owner target's world or local position, converts it with DMData.Vector3toJson, and
 * stores the result at storeJs.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetPosition : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmString storeJs;
		public Space space;

		public override void Reset()
		{
			gameObject = null;
			storeJs = "/JS/";
			
			instID = null;
			space = Space.World;
		}
		
		/// <summary>
		/// Assigned before the null check, so OnExit can still call jsonList.Remove after an early
		/// return.
		/// </summary>
		private Fsm instID;
		
		public override void OnEnter()
		{
			instID = Fsm;
			
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				// Returns without Finish, so with no target the action stays unfinished and
				// nothing is written.
				return;
			}

			// Space.World uses transform.position. Any other setting uses localPosition, which is
			// relative to the parent.
			Vector3 vTemp = (space == Space.World)?go.transform.position:go.transform.localPosition;
			JsonPlaymaker.SetJsonFromKey(instID, storeJs.Value, DMData.Vector3toJson(vTemp));

			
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
