/*
 * Switches the target's TrailRenderer on or off and finishes in the same frame.
 */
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
            // By default the trail is enabled.
            this.enable = true;
        }

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (!go)
			{
				this.Finish();
				return;
			}
            // A target without a TrailRenderer is left as it is.
            this.tr  = go.GetComponent<TrailRenderer>();
            if (this.tr)
            {
                this.tr.enabled = enable.Value;
            }
            this.Finish();
        }
    }
}
