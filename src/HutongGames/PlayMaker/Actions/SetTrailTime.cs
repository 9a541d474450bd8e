/*
 * Sets how long trail segments last on the target's TrailRenderer, once or every frame while
 * everyFrame is set. The renderer is cached in OnEnter for OnUpdate.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Effects)]
    [Tooltip("Replay Particle And Animation.")]
    public class SetTrailTime : FsmStateAction
	{
		
		[RequiredField]
		public FsmOwnerDefault gameObject;
        
        [RequiredField]
        public FsmFloat time;
        
        public bool everyFrame;
        
        private TrailRenderer tr;

        public override void Reset()
		{
			gameObject = null;
            // Trail time is in seconds, and the default is one second.
            time = 1;
            everyFrame = false;
        }

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (!go)
			{
				this.Finish();
				return;
			}
            this.tr  = go.GetComponent<TrailRenderer>();
            if (!this.tr)
            {
                this.Finish();
                return;
            }
            // The value is applied at once on entry, and OnUpdate repeats it only when everyFrame
            // keeps the action running.
            this.OnUpdate();
            if (!this.everyFrame) {
                this.Finish();
            }        
        }
        public override void OnUpdate()
        {
            tr.time = time.Value;
        }


    }
}
