/*
 * Reads a value through JsonPlaymaker, treats it as a boolean, and sends isTrue or isFalse; with
 * everyFrame it keeps testing and may send an event every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Sends Events based on the comparison of 2 Integers.")]
	public class JsBoolTest : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The Bool variable to test.")]
		public FsmString jsBoolVariable;
		
		[Tooltip("Event to send if the Bool variable is True.")]
		public FsmEvent isTrue;
		
		[Tooltip("Event to send if the Bool variable is False.")]
		public FsmEvent isFalse;
		
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		public override void Reset()
		{
			jsBoolVariable = "/DB/";
			isTrue = null;
			isFalse = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			OnUpdate();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			bool result;
			string value = JsonPlaymaker.GetStringFromKey(jsBoolVariable.Value, Fsm);
			// Text that bool.TryParse cannot read falls back to an emptiness test, so "1" or "yes"
			// count as true and an empty or null value counts as false.
			if (!bool.TryParse(value, out result))
				result = !string.IsNullOrEmpty(value);
			Fsm.Event(result ? isTrue : isFalse);
		}
	}
}
