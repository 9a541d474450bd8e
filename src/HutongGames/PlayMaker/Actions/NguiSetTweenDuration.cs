/*
 * Sets the duration on every tween of the named type on the target, or on it and its children with
 * includeChild, whose tweenGroup matches, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	public class NguiSetTweenDuration : FsmStateAction
	{
		[RequiredField]
        public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint(UIHint.Script)]
		public FsmString behaviour;

		public FsmInt tweenGroup;

		public FsmBool includeChild;

		public FsmFloat duration;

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
            // Components of the named type are read as UITweener; the default "UITweener" also
            // finds every derived tween component.
            Component[] tweens = (includeChild.Value) ? go.GetComponentsInChildren( System.Type.GetType(behaviour.Value)) : go.GetComponents( System.Type.GetType(behaviour.Value));
			foreach ( var t in tweens)
			{
				if( tweenGroup.Value != (t as UITweener).tweenGroup ){ continue;}
                tween = t as UITweener;
                tween.duration = duration.Value;
			}
			Finish();
		}
	}
}
