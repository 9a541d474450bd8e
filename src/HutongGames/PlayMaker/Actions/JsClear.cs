/*
 * Removes the owning FSM from JsonPlaymaker.jsonList and finishes straight away.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsClear : FsmStateAction
	{
		public override void OnEnter()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
			
			Finish();
		}
	}
}
