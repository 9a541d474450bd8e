/*
 * Scans the children of the object at nodeJs, collects those whose field keyJs equals valueJs, and
 * appends them to the array at storeArrayJs. Existing array content is kept, so repeated runs
 * accumulate matches.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetNodeFromString : FsmStateAction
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
			string keyJsV = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);

			string valueJsV = JsonPlaymaker.GetStringFromKey(valueJs.Value, Fsm);

			// A value at storeArrayJs that is not a JSONArray becomes null through the cast. A
			// fresh array is then started, and it replaces that value on write.
			DMSimpleJSON.JSONArray foundArray = JsonPlaymaker.GetJsonFromKey(storeArrayJs.Value, Fsm) as DMSimpleJSON.JSONArray;
			if(foundArray == null)
				foundArray = new DMSimpleJSON.JSONArray();

			// The lookup result is dereferenced directly, so the node at nodeJs must exist.
			DMSimpleJSON.JSONClass tempee = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm).AsObject;

			foreach (System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode>kvp in tempee.Dict)
			{
				DMSimpleJSON.JSONClass tempFound = kvp.Value as DMSimpleJSON.JSONClass;
				// Non-object children are skipped, and the comparison uses exact string equality.
				// For example, a child {"id":"h00"} matches the defaults.
				if(tempFound == null || tempFound[keyJsV].Value != valueJsV)
					continue;

				foundArray.Add(kvp.Value);
			}

			JsonPlaymaker.SetJsonFromKey(Fsm, storeArrayJs.Value, foundArray);
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
