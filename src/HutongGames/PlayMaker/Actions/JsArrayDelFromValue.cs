/*
 * Removes the element whose string matches the resolved valueJs from the array at jsArray, using
 * FindString to get its position.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayDelFromValue : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray;

		public FsmString valueJs;

		public override void Reset()
		{
			jsArray = "/DB/";
			valueJs = "/JS/";
		}

		public override void OnEnter()
		{
			var array = JsonPlaymaker.GetJsonFromKey(jsArray.Value, this.Fsm) as JSONArray;
			if (array == null)
			{
				Finish();
				return;
			}

			// The position goes straight to Remove, including -1 when FindString finds no match.
			array.Remove(array.FindString(JsonPlaymaker.GetStringFromKey(valueJs.Value, this.Fsm)));
			Finish();
		}
	}
}
