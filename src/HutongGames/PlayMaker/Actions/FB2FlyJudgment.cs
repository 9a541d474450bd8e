using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	public class FB2FlyJudgment:FsmStateAction {
		[RequiredField]
		public FsmFloat judgmentDistance;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString store;

		[Tooltip("Event to send if a collision is detected.")]
		public FsmEvent sendEventJudgment;

		[Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
		public bool everyFrame;

		// 볼 오브젝트
		private Transform ballObject;
		// 저장된 마그
		private float judgmentMag;

		#region implemented methods
		public override void Reset() {
			store = null;
			judgmentDistance = 2f;
			sendEventJudgment = null;
			everyFrame = false;
		}

		public override void OnEnter() {
			ballObject = null;
			// The distance is squared here and compared with the squared magnitude, so with the
			// default 2 the ball must be 2 units out.
			judgmentMag = judgmentDistance.Value * judgmentDistance.Value;

			OnUpdate();
			if(!everyFrame) Finish();
		}

		public override void OnUpdate() {
			if(ballObject == null) {
				// The ball may not exist yet, so the lookup is retried every frame until it does.
				ballObject = _BallFly.curBallTM;

				// 볼 오브젝트가 없으면 리턴
				if(ballObject == null) return;
			}

			// 판정을 하기 위한 마그
			Vector3 pos = ballObject.position;
			if(pos.sqrMagnitude < judgmentMag) {
				return;
			}

			// 파울
			if(GameScene.instance.CheckFoul(pos)) {
				store.Value = "foul";
				Fsm.Event(sendEventJudgment);
				return;
			}
		}
		#endregion
	}
}
