/*
 * Searches a JSON object's entries for child objects whose field, named by keyJs, equals the text
 * from valueJs. It appends the matching entry keys to a JSON array stored at storeArrayJs. The
 * existing array at that key is extended rather than replaced, so repeated runs add the same keys
 * again. OnExit removes the FSM from JsonPlaymaker.jsonList.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsFindNodeFromString : FsmStateAction
	{
		[RequiredField]
		public FsmString nodeJs;
		
		[RequiredField]
		public FsmString keyJs;
		
		[RequiredField]
		public FsmString valueJs;
		
		[RequiredField]
		public FsmString storeArrayJs;
		
		public override void Reset()
		{
			nodeJs = "/DB/user/characters";
			keyJs = "id";
			valueJs = "h00";
			storeArrayJs = "/JS/findKeyArray";
		}

		public override void OnEnter()
		{
			string keyValue = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
			string valueValue = JsonPlaymaker.GetStringFromKey(valueJs.Value, Fsm);
			JSONArray array = JsonPlaymaker.GetJsonFromKey(storeArrayJs.Value, Fsm) as JSONArray;
			if (array == null)
			{
				array = new JSONArray();	
			}
			// A missing or non-object node has no entries, so nothing is added.
			JSONClass node = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm) as JSONClass;
			if (node == null)
			{
				node = new JSONClass();
			}
			
			foreach (KeyValuePair<string, JSONNode> cur in node.Dict)
			{	
				// Entries that are not JSON objects have no fields to test and are skipped.
				JSONClass c = cur.Value as JSONClass;
				if (c == null)
					continue;
				// Example: with node {"a":{"id":"h00"},"b":{"id":"h01"}}, key "id" and value
				// "h00", only "a" is appended.
				if (c[keyValue].Value != valueValue)
					continue;
				
				array.Add(cur.Key);
			}
			JsonPlaymaker.SetJsonFromKey(Fsm, storeArrayJs.Value, array);
			
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
