/*
 * Sets the loop flag on the target's ParticleSystem when loop has been given a value.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Effects)]
    [Tooltip("Replay Particle And Animation.")]
    public class SetParticleSystem : FsmStateAction
    {
        [Tooltip("The GameObject to blink on/off.")]
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmBool loop;

        public override void Reset()
        {
            // loop starts as an unset variable, and in that state the current loop setting is
            // kept.
            loop = new FsmBool { UseVariable = true };
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // A missing target returns before Finish. A target without a ParticleSystem finishes
            // at once.
            if (!go)
            {
                return;
            }

            var ps  = go.GetComponent<ParticleSystem>();
            if (!ps)
            {
                Finish();
                return;
            }
            if (!loop.IsNone)
            {
                ps.loop = loop.Value;
            }
     
            Finish();
        }
    }
}
