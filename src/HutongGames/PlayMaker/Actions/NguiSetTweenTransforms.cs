/*
 * Points the TweenTransform and TweenTransformCamera components of the target, or of it and its
 * children, at the transforms of the from and to objects. Both component types are filtered by the
 * same tweenGroup and get the same pair, and the action finishes once they are set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	[ActionCategory("NGUI")]
	public class NguiSetTweenTransforms : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject on which there is one or more NGUI tween.")]
		public FsmOwnerDefault tweenTarget;

		[Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group. Default is 0")]
		public FsmInt tweenGroup;

		public FsmGameObject from;

		[RequiredField]
		public FsmGameObject to;

		[Tooltip("Whether the tweens on the child game objects will be considered.")]
		public FsmBool includeChildren;

		public override void Reset()
		{
			this.tweenTarget = null;
			this.tweenGroup = null;
			this.includeChildren = false;
			this.from = null; 
			this.to = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(tweenTarget);
			if (go == null)
			{
				return;
			}
			
			PlayTweeners(go);

			Finish();
		}

        public void PlayTweeners(GameObject _tweenTarget)
        {
            // from is optional: an empty variable gives the matching tweens a null start
            // transform.
            Transform fromTm = (from.Value != null) ? from.Value.transform : null;
            // to is required, and its transform is read once before either loop.
            Transform toTm = to.Value.transform;
            
            {
                var tweeners = includeChildren.Value ?
                    _tweenTarget.GetComponentsInChildren<TweenTransform>() : _tweenTarget.GetComponents<TweenTransform>();
                foreach (var tweener in tweeners)
                {
                    if (tweener.tweenGroup != tweenGroup.Value)
                    {
                        continue;
                    }
                    
                    // Existing values are overwritten, including a previous from, even when fromTm
                    // is null.
                    tweener.from = fromTm;
                    tweener.to = toTm;
                }
            }

            {
                // Same filter and same pair as above, applied to the camera variant of the tween.
                var tweeners = includeChildren.Value ?
                    _tweenTarget.GetComponentsInChildren<TweenTransformCamera>() : _tweenTarget.GetComponents<TweenTransformCamera>();
                foreach (var tweener in tweeners)
                {
                    if (tweener.tweenGroup != tweenGroup.Value)
                    {
                        continue;
                    }

                    tweener.from = fromTm;
                    tweener.to = toTm;
                }
            }
        }
	}
}
