/*
 * Finds the zero-based position of a key inside the object at jsValue and stores it as text and as
 * an int, using -1 when the key is absent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetIndexFromKey : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		[RequiredField]
		public FsmString jsKey;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmInt store;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			jsKey = "/DB/";
			storeJs = "/JS/";
			store = new FsmInt {UseVariable = true};
		}
		
		public override void OnEnter()
		{
			DMSimpleJSON.JSONNode jTemp = JsonPlaymaker.GetJsonFromKey(jsValue.Value, Fsm);
			string keyfind = JsonPlaymaker.GetStringFromKey(jsKey.Value, Fsm);
			// A missing node finishes without writing, so both stores keep their earlier values.
			if(jTemp == null)
			{
				Finish();
				return;
			}
			
			int valueI = -1;
			// Returns the key's zero-based position, or -1 when the node lacks the key.
			foreach (System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode> obj in jTemp.AsObject.Dict)
			{
				// The counter rises before the comparison. With keys a, b, c and a search for "b",
				// it goes -1→0 at a and →1 at b, then stops. A miss leaves it at Count-1, which
				// the ContainsKey test resets to -1.
				valueI++;
				if(obj.Key == keyfind)
					break;
			}
			if (!jTemp.AsObject.ContainsKey(keyfind))
				valueI = -1;
			
			if(!string.IsNullOrEmpty(storeJs.Value))
			{
				JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, valueI.ToString());
			}
			
			if (!store.IsNone)
			{
				store.Value = valueI;
			}

			
			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
