/*
 * Builds an object with count consecutive numeric keys from startIndex, each holding the same
 * value as text, and stores it at storeJs.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class JsArraySetValue : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArrayCount;

		public FsmInt startIndex;

		public FsmVar value;

		[RequiredField]
		public FsmString storeJs;

		public override void Reset()
		{
			jsArrayCount = "1";
			storeJs = "/JS/";
			startIndex = 0;
		}

		public override void OnEnter()
		{
			// int.Parse throws FormatException when the resolved count is not a whole number.
			int arrayCount = int.Parse(JsonPlaymaker.GetStringFromKey(jsArrayCount.Value, this.Fsm));
			// UpdateValue pulls the current value of the bound variable before it is read.
			// Example: count "2", start 5 and value 7 give {"5":"7","6":"7"}.
			value.UpdateValue();
			string v = value.GetValue().ToString();

			var json = new JSONClass();
			int tarSerial = startIndex.Value;
			int i = -1;
			while (++i < arrayCount)
			{
				json[tarSerial.ToString()] = v;
				tarSerial++;
			}

			JsonPlaymaker.SetJsonFromKey(this.Fsm, storeJs.Value, json);
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
