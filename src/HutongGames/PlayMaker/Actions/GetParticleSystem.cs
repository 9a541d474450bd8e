/*
 * Copies the loop flag and duration of the ParticleSystem on the target object into variables,
 * then finishes.
 */
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Particle)]
	[Tooltip ("Replay Particle And Animation.")]
	public class GetParticleSystem : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to blink on/off.")]
		public FsmOwnerDefault gameObject;
		[UIHint(UIHint.Variable)]
		public FsmBool loop;
		[UIHint(UIHint.Variable)]
		public FsmFloat duration;
		
		
		public override void Reset()
		{
			loop = null;
			duration = null;
			gameObject = null;
		}
		
		public override void OnEnter()
		{	
			var go = base.Fsm.GetOwnerDefaultTarget(gameObject);
			// With no object, the action returns without finishing. With no ParticleSystem, it
			// finishes without writing either variable.
			if(!go)
				return;
			var particle = go.GetComponent<ParticleSystem>();
			if(!particle) {
				Finish();
				return;
			}
			
			loop.Value = particle.loop;
			duration.Value = particle.duration;
			Finish();
		}
	}
}
