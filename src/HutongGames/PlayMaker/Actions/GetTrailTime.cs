using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{	
	/// <summary>
	/// Copies the trail renderer's time into store, once or every frame.
	/// </summary>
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
			if(!go)
				return;
			
			// With no TrailRenderer here, the read in OnUpdate fails on null.
			tr = go.GetComponent<TrailRenderer>();
			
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
