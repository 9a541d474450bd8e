/*
 * Copies the TrailRenderer's time setting into store, once or every frame if everyFrame is set.
 * The renderer is looked up only once, in OnEnter.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory(ActionCategory.Particle)]
	[Tooltip ("Replay Particle And Animation.")]
	public class GetTrailTime : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmFloat store;

		public bool everyFrame;
		
		private TrailRenderer tr;
		
		public override void Reset()
		{
			gameObject = null;
			store = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{	
			var go = base.Fsm.GetOwnerDefaultTarget(gameObject);
			if(!go) {
				Finish();
				return;
			}
			
			// A missing object or TrailRenderer finishes the action before OnUpdate can read tr,
			// so store is left unchanged.
			tr = go.GetComponent<TrailRenderer>();
			if(!tr) {
				Finish();
				return;
			}
			
			OnUpdate();
			
			if (!everyFrame)
				Finish();
		}
				
		public override void OnUpdate()
		{
			store.Value = tr.time;
		}
		
	}
}
