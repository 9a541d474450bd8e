using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Effects)]
    [Tooltip("Replay Particle And Animation.")]
    public class SetTrailEnable : FsmStateAction
	{
		
		[RequiredField]
		public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmBool enable;
        
        private TrailRenderer tr;

        public override void Reset()
		{
			this.gameObject = null;
            this.enable = true;
        }

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
			// A missing target returns without Finish, which leaves the action active.
			if (!go)
			{
				return;
			}
            // GetComponent is not null-checked here, so the target must carry a TrailRenderer.
            this.tr  = go.GetComponent<TrailRenderer>();
            this.tr.enabled = enable.Value;
            this.Finish();
        }
    }
}
