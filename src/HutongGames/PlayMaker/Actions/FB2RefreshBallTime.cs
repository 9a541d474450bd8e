using System;
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the seconds elapsed since the saved "ballTimeCounter", measured against the current
	/// tick clock. For example, now 1000 s and counter 940 gives 60.
	/// </summary>
	[ActionCategory ("FB2")]
	public class FB2RefreshBallTime : FsmStateAction
	{
		[RequiredField]
		public FsmString nodeJs;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmInt store;
		
		public override void Reset()
		{
			nodeJs = null;
			store = null;
		}
		
		public override void OnEnter()
		{
			JSONClass node = nodeJs.Value.GetJsonFromKey(Fsm) as JSONClass;
			// store is left unchanged when the counter is absent or the node is not a JSON object.
			if (node != null && node.ContainsKey("ballTimeCounter")) {
				int counter = node["ballTimeCounter"].AsInt;
				store.Value = (int)TimeSpan.FromTicks(GetTimeForTotalSecond.GetCurrentTimeTick()).TotalSeconds - counter;
			}
			Finish();
		}
	}
}
