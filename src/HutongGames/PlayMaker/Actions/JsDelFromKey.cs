/*
 * Removes one child from a JSON node, with the child's key taken by resolving keyJs through
 * JsonPlaymaker; if the node cannot be found, nothing is removed and the action just finishes.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsDelFromKey : FsmStateAction
	{
		[RequiredField]
		public FsmString jsNode;
		
		public FsmString keyJs;
		
		public override void Reset()
		{
			jsNode = "/DB/";
		}

		public override void OnEnter()
		{
			JSONNode js = JsonPlaymaker.GetJsonFromKey(jsNode.Value, Fsm);
			if (js != null)
			{
				js.Remove(JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm));
			}
			Finish();
		}
	}
}
