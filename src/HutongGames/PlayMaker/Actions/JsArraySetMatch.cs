/*
 * Collects the keys of object nodeJs1 that also exist in object nodeJs2 into a new array stored at
 * storeArrayJs; only key presence counts, and values are not compared.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class JsArraySetMatch : FsmStateAction
	{
		[RequiredField]
		public FsmString nodeJs1;

		[RequiredField]
		public FsmString nodeJs2;

		public FsmString storeArrayJs;

		public override void Reset()
		{
			nodeJs1 = "/DB/";
			nodeJs2 = "/DB/";
			storeArrayJs = "/JS/";
		}

		public override void OnEnter()
		{
			var node1 = JsonPlaymaker.GetJsonFromKey(nodeJs1.Value, this.Fsm).AsObject;
			var node2 = JsonPlaymaker.GetJsonFromKey(nodeJs2.Value, this.Fsm).AsObject;
			var node = new JSONArray();
			// Order follows nodeJs1: {a,b,c} against {b,c,d} gives ["b","c"].
			foreach (var i in node1)
			{
				if (node2.ContainsKey(i.Key))
				{
					node.Add(i.Key);
				}
			}

			JsonPlaymaker.SetJsonFromKey(this.Fsm, storeArrayJs.Value, node);

			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}

}
