/*
 * A PlayMaker action that reads two values through JsonPlaymaker and parses each one with
 * DMData.toBool. It combines them with the selected AND, NAND, OR or XOR operation and writes the
 * outcome back as a "True" or "False" string under another key. OnEnter captures the owning FSM
 * before the first evaluation, and OnUpdate re-evaluates with that FSM when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Performs boolean operations on 2 Bool Variables.")]
	public class JsBoolOperator : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The first Bool variable.")]
		public FsmString jsBool1;
		
		[RequiredField]
		[Tooltip("The second Bool variable.")]
		public FsmString jsBool2;
		
		[Tooltip("Boolean Operation.")]
		public Operation operation;
		
		[RequiredField]
		[Tooltip("Store the result in a Bool Variable.")]
		public FsmString storeResultJs;
		
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		/// <summary>
		/// Set in OnEnter, so OnUpdate's calls to DoBoolOperator resolve and store keys against the
		/// same FSM.
		/// </summary>
		private Fsm instID;
		
		public enum Operation { AND, NAND, OR, XOR }
		
		public override void Reset()
		{
			jsBool1 = null;
			jsBool2 = null;
			operation = Operation.AND;
			storeResultJs = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			instID = Fsm;
			DoBoolOperator();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoBoolOperator();
		}
		
		private void DoBoolOperator()
		{
			// Both inputs are parsed fresh on every call, so changes to the stored strings show up
			// on the next frame.
			bool value1 = DMData.toBool(JsonPlaymaker.GetStringFromKey(jsBool1.Value, instID));
			bool value2 = DMData.toBool(JsonPlaymaker.GetStringFromKey(jsBool2.Value, instID));
			
			switch (operation)
			{
				case Operation.AND:
					// bool.ToString gives "True" or "False"; for example "True" and "False" with
					// AND stores "False", while XOR would store "True".
					JsonPlaymaker.SetStringFromKey(instID, storeResultJs.Value, (value1 && value2).ToString());
					break;
					
				case Operation.NAND:
					JsonPlaymaker.SetStringFromKey(instID, storeResultJs.Value, (!(value1 && value2)).ToString());
					break;
					
				case Operation.OR:
					JsonPlaymaker.SetStringFromKey(instID, storeResultJs.Value, (value1 || value2).ToString());
					break;
					
				case Operation.XOR:
					JsonPlaymaker.SetStringFromKey(instID, storeResultJs.Value, (value1 ^ value2).ToString());
					break;
			}
		}
	}
}
