/*
 * Splits an experience total into progress within the current level and the span of that level,
 * using a JSON object whose keys are "0", "1" and so on. The results are written as strings under
 * storeCurrentExp and storeMaxExp. With isTotalExp, the raw total and the last table entry are
 * stored instead. OnExit removes the FSM from JsonPlaymaker.jsonList.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsExpTable : FsmStateAction
	{
		[RequiredField]
		public FsmString jsExp;
		
		[RequiredField]
		public FsmString jsExpTable;
		
		public FsmBool isTotalExp;
		
		public FsmString jsCurrentExp;
		
		[RequiredField]
		public FsmString storeCurrentExp;
		
		[RequiredField]
		public FsmString storeMaxExp;
		
		public override void Reset()
		{
			jsExp = "/DB/";
			jsExpTable = "/DB/";
			isTotalExp = false;
			jsCurrentExp = new FsmString { UseVariable = true };
			storeCurrentExp = "/JS/";
            storeMaxExp = "/JS/";
		}

		public override void OnEnter()
		{
			int exp = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsExp.Value, Fsm));
			// A direct cast is used here, so the value at jsExpTable has to be a JSON object.
			JSONClass exptable = (JSONClass)JsonPlaymaker.GetJsonFromKey(jsExpTable.Value, Fsm);
			
			if (isTotalExp.Value)
			{
				JsonPlaymaker.SetStringFromKey(Fsm, storeCurrentExp.Value, exp.ToString());
				// The last entry is addressed as Count - 1, so a table with keys "0" to "4" reads
				// entry "4".
				JsonPlaymaker.SetStringFromKey(Fsm, storeMaxExp.Value, exptable[(exptable.Count - 1).ToString()].Value);
			}
			else
			{
				// When jsCurrentExp is not bound to a variable, the same experience value read
				// from jsExp is used.
				int current_exp = jsCurrentExp.IsNone ? exp : DMData.toInt(JsonPlaymaker.GetStringFromKey(jsCurrentExp.Value, Fsm));
				int current_Lv = Tables.GetLv(exptable, current_exp);
				// A level equal to Count would index past the last key, so it is pulled back to
				// the final entry.
				if (current_Lv == exptable.Count)
					current_Lv--;
				
				// Example: with table {"0":100,"1":250}, an experience of 180 and a level of 1
				// from Tables.GetLv, top becomes 100 and bottom 150, so 80 and 150 are stored;
				// level 0 uses a top of 0.
				int top = (current_Lv == 0) ? 0 : exptable[(current_Lv - 1).ToString()].AsInt;
				int bottom = exptable[current_Lv.ToString()].AsInt - top;
				
				JsonPlaymaker.SetStringFromKey(Fsm, storeCurrentExp.Value, (current_exp - top).ToString());
				JsonPlaymaker.SetStringFromKey(Fsm, storeMaxExp.Value, bottom.ToString());
			}
			
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
