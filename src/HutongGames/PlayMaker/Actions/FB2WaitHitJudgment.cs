/*
 * Polls Player.instance.recvJudgment every frame. Once it is non-empty, copies it into store and
 * sends finish. The value is not cleared here, so it still counts if it is set on a later entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Logic)]
	public class FB2WaitHitJudgment : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		public FsmString store;

		public FsmEvent finish;
		
		public override void Reset()
		{
			store = null;
			finish = null;
		}
		
		public override void OnEnter()
		{
			OnUpdate();
		}
		
		
		public override void OnUpdate()
		{			
			if (string.IsNullOrEmpty(Player.instance.recvJudgment))
				return;
						
			store.Value = Player.instance.recvJudgment;
			Fsm.Event(finish);
		}
		

	}
}
