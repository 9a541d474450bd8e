/*
 * Copies one of the current ball objects into store. The choices are the thrown ball, its ballCoor
 * object, the flying ball from _Ball.curBall, or the transform from _BallFly.curBallTM. With
 * everyFrame set the lookup repeats each frame, and the action never finishes on its own.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	public class FB2GetSceneObject:FsmStateAction {
		public enum eTarget {
			throwBall,
			throwBallObject,
			flyBall,
			flyBallObject,
		}

		public eTarget target;
		[RequiredField]
		public FsmGameObject store;

		/// <summary>
		/// Repeat this action every frame.
		/// </summary>
		public bool everyFrame;

		#region implemented methods
		public override void Reset() {
			target = eTarget.throwBall;
			store = null;
			everyFrame = false;
		}

		public override void OnEnter() {
			OnUpdate();

			if(!everyFrame) Finish();
		}

		public override void OnUpdate() {
			GameObject send = null;
			switch(target) {
				case eTarget.throwBall: {
					if(_BallThrow.curBall != null) send = _BallThrow.curBall.gameObject;
				}
				break;

				case eTarget.throwBallObject: {
					send = (_BallThrow.curBall && _BallThrow.curBall.ballCoor) ? _BallThrow.curBall.ballCoor.gameObject : null;
				}
				break;

				case eTarget.flyBall: {
					if(_Ball.curBall != null) send = _Ball.curBall.ballFly.gameObject;
				}
				break;

				case eTarget.flyBallObject: {
					if(_BallFly.curBallTM != null) send = _BallFly.curBallTM.gameObject;
				}
				break;
			}

			// If the chosen ball does not exist yet, store keeps its previous value instead of
			// being cleared.
			if(send == null) return;
			store.Value = send;
		}
		#endregion
	}
}
