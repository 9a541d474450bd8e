/*
 * Turns a list of keys into an object of formatted records. Each string in the array at jsArray
 * names an entry in the object at jsObjects, and that entry's fields are placed in a new object.
 * The fields named in keys are then rewritten with the matching format, and the results are stored
 * under their keys at storeJs.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsArrayToObjects : FsmStateAction
	{
		[RequiredField]
		public FsmString jsArray;

		public FsmString jsObjects;

		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;

		/// <summary>
		/// Paired by position with keys, so it needs at least as many entries as keys.
		/// </summary>
		public FsmString[] formats;

		public FsmString storeJs;

		public override void Reset()
		{
			jsArray = "/JS/";
			jsObjects = "/DB/";
			storeJs = "/JS/";
		}

		public override void OnEnter()
		{
			var array = JsonPlaymaker.GetJsonFromKey(jsArray.Value, this.Fsm) as JSONArray;
			var objects = JsonPlaymaker.GetJsonFromKey(jsObjects.Value, this.Fsm).AsObject;
			var store = new JSONClass();

			int formatsLen = keys.Length;
			int max0 = array == null ? 0 : array.Count;
			int i = -1;
			while (++i < max0)
			{
				var oKey = array[i].Value;
				// Array strings with no matching entry in jsObjects produce no record.
				if (objects.ContainsKey(oKey) == false)
					continue;
				var o = new JSONClass();
				foreach (var v in objects[oKey].AsObject.Dict)
					o[v.Key] = v.Value;
				int j = -1;
				while (++j < formatsLen)
				{
					var f = keys[j].Value;
					if (o.ContainsKey(f) == false)
						continue;
					int a = 0;
					// Integer text is formatted as an int so numeric format strings apply: "42"
					// with "{0:D5}" becomes "00042". Other text is passed as a string, and the
					// result replaces the field in the new object.
					if (int.TryParse(o[f].Value, out a))
						o[f] = string.Format(formats[j].Value, a);
					else
						o[f] = string.Format(formats[j].Value, o[f].Value);
				}
				store[oKey] = o;
			}
			JsonPlaymaker.SetJsonFromKey(this.Fsm, storeJs.Value, store);
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
