/*
 * Builds a new array from the string values of two source arrays, array0's first and then
 * array1's, and stores it at storeJs; the sources are only read.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayAddArray : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray0;

		public FsmString jsArray1;

		public FsmBool isEqualExclude;

		public FsmString storeJs;

		public override void Reset()
		{
			jsArray0 = "/DB/";
			jsArray1 = "/DB/";
			storeJs = "/JS/";
			isEqualExclude = false;
		}

		public override void OnEnter()
		{
			JSONArray newJsArray = new JSONArray();
			var array0 = JsonPlaymaker.GetJsonFromKey(jsArray0.Value, this.Fsm) as JSONArray;
			var array1 = JsonPlaymaker.GetJsonFromKey(jsArray1.Value, this.Fsm) as JSONArray;

			// If either source is missing, only the other one contributes and isEqualExclude is
			// ignored.
			if (array0 == null || array1 == null)
			{
				if (array0 != null)
				{
					foreach (var i in array0.Childs)
						newJsArray.Add(i.Value);
				}
				if (array1 != null)
				{
					foreach (var i in array1.Childs)
						newJsArray.Add(i.Value);
				}
			}
			else
			{
				foreach (var i in array0.Childs)
					newJsArray.Add(i.Value);
				// Each array1 value is checked against everything added so far, so duplicates
				// inside array1 are dropped as well, while those inside array0 stay. Example:
				// [a,b,a] plus [b,c,c] gives [a,b,a,c].
				if (isEqualExclude.Value)
				{
					foreach (var i in array1.Childs)
					{
						if (newJsArray.FindString(i.Value) == -1)
							newJsArray.Add(i.Value);
					}
				}
				else
				{
					foreach (var i in array1.Childs)
						newJsArray.Add(i.Value);
				}
			}

			JsonPlaymaker.SetJsonFromKey(this.Fsm, storeJs.Value, newJsArray);

			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
