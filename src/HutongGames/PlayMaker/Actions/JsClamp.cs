/*
 * Clamps a value read through JsonPlaymaker between a minimum and maximum that are also read from
 * keys. All three are parsed as floats or ints, depending on storeType. The clamped text is
 * written under storeJs and, when store is bound to a variable, copied there as well. OnEnter runs
 * the clamp once and finishes unless everyFrame is set. OnExit removes the FSM from
 * JsonPlaymaker.jsonList.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsClamp : FsmStateAction
	{
		public enum varType
		{
			Float,
			Int
		}
		
		[RequiredField]
		public FsmString jsValue;
		
		[RequiredField]
		public FsmString jsMinValue;

		[RequiredField]
		public FsmString jsMaxValue;
		
		/// <summary>
		/// Int is the default after Reset; for example, value "12" with min "0" and max "10" stores
		/// "10", and Float with "2.5", "0" and "1" stores "1".
		/// </summary>
		public varType storeType;		
		
		public FsmString storeJs;
		
		public FsmString store;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			jsValue = "/JS/";
			storeType = varType.Int;
			storeJs = "/JS/";
			store = new FsmString { UseVariable = true };
			everyFrame = false;
		}

		public override void OnEnter()
		{
			OnUpdate();
			
			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			// Stays null only if storeType holds a value outside the two enum cases, in which case
			// null is what gets written.
			string temp = null;
			string keyAtJson = storeJs.Value;
			
			switch (storeType)
			{
				case varType.Float:
					var f1 = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm));
					var f2 = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsMinValue.Value, Fsm));
					var f3 = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsMaxValue.Value, Fsm));
					temp = Mathf.Clamp(f1, f2, f3).ToString();
					break;
					
				case varType.Int:
					var i1 = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm));
					var i2 = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsMinValue.Value, Fsm));
					var i3 = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsMaxValue.Value, Fsm));
					// Mathf.Clamp has an int overload, so the Int path keeps the result whole with
					// no rounding.
					temp = Mathf.Clamp(i1, i2, i3).ToString();
					break;
			}
			JsonPlaymaker.SetStringFromKey(Fsm, keyAtJson, temp);
			
			// A store that Reset left as UseVariable but that was never bound to a variable is
			// None, so only the JSON key gets the result.
			if (!store.IsNone) 
                store.Value = temp;
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
