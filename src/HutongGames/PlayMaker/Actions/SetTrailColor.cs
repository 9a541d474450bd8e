/*
 * Sets the colour of the target's trail material once, or every frame while everyFrame is set. The
 * renderer is found once in OnEnter and reused by OnUpdate.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Effects)]
    [Tooltip("Replay Particle And Animation.")]
    public class SetTrailColor : FsmStateAction
	{
		
		[RequiredField]
		public FsmOwnerDefault gameObject;
        
        [RequiredField]
        public FsmColor color;

        public bool everyFrame;
        
        private TrailRenderer tr;

        public override void Reset()
		{
			gameObject = null;
            color = Color.white;
            everyFrame = false;
        }

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (!go)
			{
				this.Finish();
				return;
			}
            // Cached here so OnUpdate can reuse it. Without a renderer the action finishes.
            this.tr  = go.GetComponent<TrailRenderer>();
            if (!this.tr)
            {
                this.Finish();
                return;
            }
            // Applying the colour here means it takes effect on entry and not only from the next
            // frame.
            this.OnUpdate();
            if (!this.everyFrame) {
                this.Finish();
            }        
        }
        /// <summary>
        /// Renderer.material gives this renderer its own material instance, so other trails that
        /// share the material are not changed.
        /// </summary>
        public override void OnUpdate()
        {
            this.tr.material.color =this.color.Value;
        }


    }
}
