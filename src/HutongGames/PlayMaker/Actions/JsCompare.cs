/*
 * Compares two values read through JsonPlaymaker and sends equal, lessThan or greaterThan. Whole
 * numbers are compared as ints, with an empty value counting as 0; otherwise both sides are parsed
 * with DMData.toFloat. ErrorCheck flags the action in the editor when none of the three events is
 * set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Sends Events based on the comparison of 2 Integers.")]
	[ActionCategory("FB2")]
	public class JsCompare : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue1;
		
		[RequiredField]
		public FsmString jsValue2;
		
		[Tooltip("Event sent if Int 1 equals Int 2")]
		public FsmEvent equal;
		
		[Tooltip("Event sent if Int 1 is less than Int 2")]
		public FsmEvent lessThan;
		
		[Tooltip("Event sent if Int 1 is greater than Int 2")]
		public FsmEvent greaterThan;
		
		public bool everyFrame;

		public override void Reset()
		{
			jsValue1 = "/JS/";
			jsValue2 = "/JS/";
			equal = null;
			lessThan = null;
			greaterThan = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoIntCompare();

			if (!everyFrame) 
				Finish();
		}

		public override void OnUpdate()
		{
			DoIntCompare();
		}

		void DoIntCompare()
		{
            int val1 = 0;
            int val2 = 0;

            string temp1 = JsonPlaymaker.GetStringFromKey(jsValue1.Value, Fsm);
            string temp2 = JsonPlaymaker.GetStringFromKey(jsValue2.Value, Fsm);
			
			// Integer path: an empty string skips parsing and keeps 0, so "3" against "" sends
			// greaterThan; if either side fails int.TryParse, the whole comparison moves to
			// floats.
			if ((string.IsNullOrEmpty(temp1) || int.TryParse(temp1, out val1))
				&& (string.IsNullOrEmpty(temp2) || int.TryParse(temp2, out val2)))
			{
				if (val1 == val2) Fsm.Event(equal);
				else if (val1 < val2) Fsm.Event(lessThan);
				else if (val1 > val2) Fsm.Event(greaterThan);
			}
			else
			{
				// Float path: for example "2.5" against "3" cannot be read as ints, so 2.5 < 3
				// sends lessThan.
				var v1 = DMData.toFloat(temp1);
				var v2 = DMData.toFloat(temp2);
				// Exact float equality is used; a NaN from either side fails all three tests, and
				// no event is sent.
				if (v1 == v2) Fsm.Event(equal);
				else if (v1 < v2) Fsm.Event(lessThan);
				else if (v1 > v2) Fsm.Event(greaterThan);
			}
		}
		
		// Make sure we have at least 1 event
		public override string ErrorCheck()
		{
			if (FsmEvent.IsNullOrEmpty(equal) 
				&& FsmEvent.IsNullOrEmpty(lessThan) 
				&& FsmEvent.IsNullOrEmpty(greaterThan))
				return "Action sends no events!";

			return "";
		}
	}
}
