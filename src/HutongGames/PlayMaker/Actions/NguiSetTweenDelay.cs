/*
 * Sets the delay on every tween of the named type on the target, or on it and its children, whose
 * tweenGroup matches, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	[ActionCategory("NGUI")]
	 public class NguiSetTweenDelay : FsmStateAction
	{
		[Tooltip("The GameObject to activate/deactivate.")]
		[RequiredField]
        public FsmOwnerDefault gameObject;
        
		[RequiredField]
		[UIHint(UIHint.Script)]
		public FsmString behaviour;

		public FsmInt tweenGroup;

		public FsmBool includeChild;

		public FsmFloat delay;

		public override void Reset()
		{
			tweenGroup = 0;
			behaviour = "UITweener";
			gameObject = null;
			includeChild = false;
		}

		public override void OnEnter()
		{
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
                
            if ( go == null)
			{
				return;
			}

			UITweener tween = null;
            // The type is resolved from its name alone with System.Type.GetType, as with the
            // default "UITweener".
            Component[] tweens = (includeChild.Value) ? go.GetComponentsInChildren( System.Type.GetType(behaviour.Value)) : go.GetComponents( System.Type.GetType(behaviour.Value));
			foreach ( var t in tweens)
			{
				// Each component is read as a UITweener, so the named type has to derive from it.
				if( tweenGroup.Value != (t as UITweener).tweenGroup ){ continue;}
                tween = t as UITweener;
                tween.delay = delay.Value;
			}
			Finish();
		}
	}
}
