/*
 * Collects the names of a GameObject's direct children into a JSON array and stores it at storeJs.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetObjectChildNames : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject gameObject;
		public FsmBool includeActiveObject;
		public FsmString storeJs;
		public override void Reset()
		{
			gameObject = null;
			storeJs = "/JS/";
			includeActiveObject = true;
		}
		
		public override void OnEnter()
		{
			GameObject go = gameObject.Value;
			DMSimpleJSON.JSONArray val = new DMSimpleJSON.JSONArray();
			// Enumerating a Transform yields only direct children, in sibling order.
			foreach(Transform child in go.transform)
			{
				// When includeActiveObject is true, children with activeSelf false are skipped;
				// when it is false, every child is listed.
				if(includeActiveObject.Value && child.gameObject.activeSelf == false)
					continue;
				
				val.Add(child.name);
			}
			JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, val);
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
