/*
 * Judges a landing spot by passing the collider's position to GameScene.instance.CaclJudgment and
 * storing the string it returns.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	public class FB2GroundJudgment:FsmStateAction {
		[RequiredField]
		[Tooltip("Land Hit Collider.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString store;

		#region implemented methods
		public override void Reset() {
			gameObject = null;
		}

		public override void OnEnter() {
			GameObject owner = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;
			// If no object resolves, the action returns unfinished and store is left unchanged.
			if(!owner) return;

			store.Value = GameScene.instance.CaclJudgment(owner.transform.position);

			Finish();
		}
		#endregion
	}
}
