/*
 * Rewrites from and to on the TweenPosition components of the target, or of it and its children,
 * whose tweenGroup matches. It only assigns values, and nothing here starts a tween.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiSetTweenPosition : FsmStateAction
	{
		[Tooltip("The GameObject on which there is one or more NGUI tween.")]
		[RequiredField]
		public FsmOwnerDefault tweenTarget;

		[Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group. Default is 0")]
		public FsmInt tweenGroup;

		public FsmVector3 from;

		/// <summary>
		/// Sets how to is applied: None uses it as the end point, while Add and Subtract treat it
		/// as an offset from the tween's from value.
		/// </summary>
		public enum Operation { None, Add, Subtract};
		public Operation operation = Operation.None;

		public FsmVector3 to;

		[Tooltip("Whether the tweens on the child game objects will be considered.")]
		public FsmBool includeChildren;

		public override void Reset()
		{
			this.operation = Operation.None;
			this.tweenTarget = null;
			this.tweenGroup = null;
			this.includeChildren = false;
			this.from = new FsmVector3 { UseVariable = true };
			this.to = new FsmVector3 { UseVariable = true };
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
			var tweeners = includeChildren.Value ? 
				_tweenTarget.GetComponentsInChildren<TweenPosition>() : _tweenTarget.GetComponents<TweenPosition>();
			foreach (var tweener in tweeners)
			{
				if (tweener.tweenGroup != tweenGroup.Value)
				{
					continue;
				}
				// from is written before to, so Add and Subtract use the new start: from (10, 20,
				// 0) with to (5, 0, 0) and Add gives (15, 20, 0).
				if (!from.IsNone) tweener.from = from.Value;
				// A None to leaves the end unchanged, and the operation then has no effect.
				if (!to.IsNone)
				{
					switch (operation)
					{
						case Operation.None:
							tweener.to = to.Value; break;
						case Operation.Add:
							tweener.to = tweener.from + to.Value; break;
						case Operation.Subtract:
							tweener.to = tweener.from - to.Value; break;
					}
				}
			}
		}
	}
}
