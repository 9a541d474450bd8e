using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayFind : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray;

		public FsmString valueJs;

		public FsmString storeIndexJs;

		public FsmEvent isFind;

		public FsmEvent isNotFind;

		public override void Reset()
		{
			jsArray = "/DB/";
			valueJs = "/JS/";
			isFind = null;
			isNotFind = null;
		}

		public override void OnEnter()
		{
			var array = JsonPlaymaker.GetJsonFromKey(jsArray.Value, this.Fsm) as JSONArray;
			if (array == null)
			{
				// A missing array sends the not-found event and stores no index.
				Fsm.Event(isNotFind);
				Finish();
				return;
			}

			int index = array.FindString(JsonPlaymaker.GetStringFromKey(valueJs.Value, this.Fsm));

			// Stores -1 when the value is not found; the index is written before the event is
			// sent, so the state the event leads to reads it.
			JsonPlaymaker.SetStringFromKey(this.Fsm, storeIndexJs.Value, index.ToString());
			Fsm.Event(index == -1 ? isNotFind : isFind);

			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
