/*
 * Builds an object whose keys are consecutive numbers from startIndex and whose values form an
 * arithmetic sequence, then stores it at storeJs.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class JsArraySetIndex : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArrayCount;

		public FsmInt startIndex;

		public FsmString startValueJs;

		public FsmString addValueJs;

		[RequiredField]
		public FsmString storeJs;

		public override void Reset()
		{
			jsArrayCount = "1";
			storeJs = "/JS/";
			startIndex = 0;
			startValueJs = "0";
		}

		public override void OnEnter()
		{
			int arrayCount = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsArrayCount.Value, this.Fsm));

			var json = new JSONClass();
			int tarSerial = startIndex.Value;
			int index = DMData.toInt(JsonPlaymaker.GetStringFromKey(startValueJs.Value, this.Fsm));
			int addValue = DMData.toInt(JsonPlaymaker.GetStringFromKey(addValueJs.Value, this.Fsm));
			int i = -1;
			// Example: count "3", startIndex 2, start "10" and step "5" give
			// {"2":"10","3":"15","4":"20"}. A count of 0 or less stores an empty object.
			while (++i < arrayCount)
			{
				json[tarSerial.ToString()] = index.ToString();
				tarSerial++;
				index += addValue;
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
