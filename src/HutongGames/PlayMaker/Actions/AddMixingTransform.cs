/*
 * Restricts a named clip on a GameObject's Animation component so that it animates only one
 * transform, and optionally its children, then finishes on entry. Nothing happens if the object,
 * its Animation component or the named clip is missing.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Animation)]
	[Tooltip("Play an animation on a subset of the hierarchy. E.g., A waving animation on the upper body.")]
	public class AddMixingTransform : FsmStateAction
	{
		[Tooltip("The GameObject playing the animation.")]
		[RequiredField]
		[CheckForComponent(typeof(UnityEngine.Animation))]
		public FsmOwnerDefault gameObject;

		[Tooltip("The name of the animation to mix. NOTE: The animation should already be added to the Animation Component on the GameObject.")]
		[RequiredField]
		public FsmString animationName;

		[RequiredField]
		[Tooltip("The mixing transform. E.g., root/upper_body/left_shoulder")]
		public FsmString transform;

		[Tooltip("If recursive is true all children of the mix transform will also be animated.")]
		public FsmBool recursive;

		public override void Reset()
		{
			this.gameObject = null;
			this.animationName = string.Empty;
			this.transform = string.Empty;
			// Recursive is on by default, so children of the mixing transform are animated too.
			this.recursive = true;
		}

		public override void OnEnter()
		{
			this.DoAddMixingTransform();
			base.Finish();
		}

		private void DoAddMixingTransform()
		{
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (ownerDefaultTarget == null || ownerDefaultTarget.GetComponent<UnityEngine.Animation>() == null)
			{
				return;
			}
			// The Animation indexer looks up the clip's AnimationState by name and returns null
			// when no such clip exists.
			UnityEngine.AnimationState animationState = ownerDefaultTarget.GetComponent<UnityEngine.Animation>()[this.animationName.Value];
			if (animationState == null)
			{
				return;
			}
			// The path is resolved under the target's own transform as a slash-separated child
			// path, e.g. root/upper_body/left_shoulder.
			Transform transform = ownerDefaultTarget.transform.Find(this.transform.Value);
			animationState.AddMixingTransform(transform, this.recursive.Value);
		}
	}
}
