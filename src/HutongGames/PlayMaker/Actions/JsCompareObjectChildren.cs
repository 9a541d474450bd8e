/*
 * Checks whether a JSON object read through JsonPlaymaker has exactly one key for each child of a
 * GameObject's transform. It sends equal only when the counts match and every child's name,
 * resolved through GetStringFromKey, is a key in that object. A missing or non-object JSON value,
 * a count mismatch, or the first child with no matching key sends notEqual instead.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Sends Events based on the comparison of JS and GameObject Name Array.")]
	[ActionCategory("FB2")]
	public class JsCompareObjectChildren : FsmStateAction
	{
		[RequiredField]
		public FsmString jsParent;
		
		[RequiredField]
		public FsmGameObject goParent;
		
		[Tooltip("Event sent if JS Array equals Object Array")]
		public FsmEvent equal;
		
		[Tooltip("Event sent if JS Array not equals Object Array")]
		public FsmEvent notEqual;
		
		public bool everyFrame;

		public override void Reset()
		{
			jsParent = "/DB/";
			goParent = null;
			equal = null;
			notEqual = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoCompare();

			if (!everyFrame) 
				Finish();
		}

		public override void OnUpdate()
		{
			DoCompare();
		}

		void DoCompare()
		{
			// The cast with as turns a JSON array, or any other non-object node, into null, which
			// is then handled as not equal.
			JSONClass jsonParent = JsonPlaymaker.GetJsonFromKey(jsParent.Value, Fsm) as JSONClass;
			Transform parent = goParent.Value.transform;
			int childCount = parent.childCount;
			
			// If JS Array and it has different Count of Object Array
			if (jsonParent == null || jsonParent.Count != childCount)
			{
				this.Fsm.Event(notEqual);
				return;
			}

			string objectName = string.Empty;
			for (int i = 0; i < childCount; i++)
			{
				objectName = parent.GetChild(i).name;
				// Each child name is passed through GetStringFromKey before lookup, so the key
				// tested is the resolved string, not necessarily the raw name.
				bool b = jsonParent.ContainsKey(JsonPlaymaker.GetStringFromKey(objectName, Fsm));
				// Children sharing a name are each checked against the same key, so equal depends
				// on both the count check and this per-child lookup.
				if (!b) 
				{ 
					Fsm.Event(notEqual); 
					return;
				}
			}
			Fsm.Event(equal);
		}
		
		public override string ErrorCheck()
		{
			return "";
		}
	}
}
