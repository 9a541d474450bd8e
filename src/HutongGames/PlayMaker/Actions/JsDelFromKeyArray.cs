/*
 * Removes several children from a JSON node in one pass, taking the keys to remove from the
 * elements of a second JSON node, such as an array of key names.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsDelFromKeyArray : FsmStateAction
	{
		[RequiredField]
		public FsmString jsNode;
		
		public FsmString arrayJs;
		
		public override void Reset()
		{
			jsNode = "/DB/";
			arrayJs = null;
		}

		public override void OnEnter()
		{
			JSONNode node = JsonPlaymaker.GetJsonFromKey(jsNode.Value, Fsm);
			JSONNode array = JsonPlaymaker.GetJsonFromKey(arrayJs.Value, Fsm);
			// A missing node or key array leaves nothing to remove.
			if (node == null || array == null)
			{
				Finish();
				return;
			}
			
			foreach (JSONNode c in array.Childs)
			{
				// Each element's Value is used as the key, so an array ["a","b"] removes the
				// children named a and b from node.
				node.Remove(c.Value);
			}
			Finish();
		}
	}
}
