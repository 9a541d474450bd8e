/*
 * Appends the resolved string of valueJs to the array at jsArray, once or every frame, so
 * everyFrame adds one element per frame.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayAdd : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray;

		public FsmString valueJs;

		public bool everyFrame;

		public override void Reset()
		{
			jsArray = "/DB/";
			valueJs = "/JS/";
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
			var array = JsonPlaymaker.GetJsonFromKey(jsArray.Value, this.Fsm) as JSONArray;
			// A missing node, or one that is not a JSONArray, is replaced by a new empty array
			// stored at the path before the add.
			if (array == null)
			{
				array = new JSONArray();
				JsonPlaymaker.SetJsonFromKey(this.Fsm, jsArray.Value, array);
			}

			// With valueJs set to none the action only makes sure the array exists.
			if (!valueJs.IsNone)
				array.Add(JsonPlaymaker.GetStringFromKey(valueJs.Value, this.Fsm));
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
