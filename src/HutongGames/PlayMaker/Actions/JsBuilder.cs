/*
 * Walks two parallel arrays, jsStores and jsValues, paired by index, and writes each FSM
 * variable's value into JsonPlaymaker under the matching store key. Strings are first resolved as
 * keys. Vector2, Vector3, Color, Rect and Quaternion values are converted to JSON nodes through
 * DMData. Any other type is stored as the text of its value. The action runs once and finishes,
 * and OnExit then removes the owning FSM from JsonPlaymaker.jsonList.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable.")]
	[ActionCategory("FB2")]
	public class JsBuilder : FsmStateAction
	{
		[Tooltip("Key Special Types.")]
		[CompoundArray("String Parts", "Store JS", "JS Value")]
		public FsmString[] jsStores;
		
		public FsmVar[] jsValues;
		
		/// <summary>
		/// Remembers the FSM used for the writes so OnExit can remove the same entry from jsonList.
		/// </summary>
		Fsm instID;

		public override void Reset()
		{
			jsStores = new FsmString[1];
			jsValues = new FsmVar[1];
			
			// make sure we don't uses value from an array cloned from another state.
			jsStores[0] = null;
			jsValues[0] = null;
            instID = null;
		}

		public override void OnEnter()
		{
			instID = Fsm;
			// The loop runs over jsValues' length and indexes jsStores with the same index, so
			// both arrays are expected to have the same number of entries.
			int length = jsValues.Length;
			int i = -1;
			while (++i < length)
			{
				var fsmVar = jsValues[i];
				// Refreshes the FsmVar from its bound variable so the value written is the current
				// one.
				fsmVar.UpdateValue();
				var storeKey = jsStores[i].Value;
				
				switch (fsmVar.Type)
				{
					case VariableType.String:
					{
						string str = JsonPlaymaker.GetStringFromKey(fsmVar.stringValue, instID);
						// When SetStringFromKey reports false, the resolved string is written into
						// the jsStores slot itself rather than into the JSON store.
						if (!JsonPlaymaker.SetStringFromKey(instID, storeKey, str))
							jsStores[i].Value = str;
						break;
					}
					
					case VariableType.Vector2:
						JsonPlaymaker.SetJsonFromKey(instID, storeKey, DMData.Vector2toJson(fsmVar.vector2Value));
						break;
					
					case VariableType.Vector3:
						JsonPlaymaker.SetJsonFromKey(instID, storeKey, DMData.Vector3toJson(fsmVar.vector3Value));
						break;
					
					case VariableType.Color: 
						JsonPlaymaker.SetJsonFromKey(instID, storeKey, DMData.Color2Json(fsmVar.colorValue));
						break;
					
					case VariableType.Rect:
						JsonPlaymaker.SetJsonFromKey(instID, storeKey, DMData.Rect2Json(fsmVar.rectValue));
						break;
					
					case VariableType.Quaternion:
						JsonPlaymaker.SetJsonFromKey(instID, storeKey, DMData.Quatenion2Json(fsmVar.quaternionValue));
						break;
					
					default:
						// Covers every remaining variable type, such as int, float and bool, by
						// storing GetValue().ToString().
						JsonPlaymaker.SetStringFromKey(instID, storeKey, fsmVar.GetValue().ToString());
						break;
				}
			}
			Finish();
		}

		public override void OnExit()
		{
			if (instID != null)
			{
				JsonPlaymaker.jsonList.Remove(instID);
			}
			instID = null;
		}
	}

}
