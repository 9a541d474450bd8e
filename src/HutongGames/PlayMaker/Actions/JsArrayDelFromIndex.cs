/*
 * Removes the element at an index from the array at jsArray; the index may be a literal or a path,
 * converted with DMData.toInt.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayDelFromIndex : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray;

		public FsmString indexJs;

		public override void Reset()
		{
			jsArray = "/DB/";
			indexJs = "/JS/";
		}

		public override void OnEnter()
		{
			var array = JsonPlaymaker.GetJsonFromKey(jsArray.Value, this.Fsm) as JSONArray;
			// A missing or non-array node ends the action without changes. No OnExit removes the
			// FSM's /JS/ store here.
			if (array == null)
			{
				Finish();
				return ;
			}

			array.Remove(DMData.toInt(JsonPlaymaker.GetStringFromKey(indexJs.Value, this.Fsm)));
			Finish();
		}
	}
}
