/*
 * Sets NGUI's static UIButton.blockWidget to the target's UIWidgetContainer, or to null when there
 * is no target, and finishes at once.
 */
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSetEventTarget.")]
	[ActionCategory("NGUI")]
	public class NguiSetEventBlock : FsmStateAction
	{
		public FsmOwnerDefault targetObject;
		public bool resetOnExit;
		UIWidgetContainer backup;

		public override void Reset()
		{
			this.targetObject = null;
			this.resetOnExit = true;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(this.targetObject);
			// Saved before overwriting, so with resetOnExit OnExit puts back whatever value was
			// set before this state.
			backup = UIButton.blockWidget;
			UIButton.blockWidget = go == null ? null : go.GetComponent<UIWidgetContainer>();

			Finish();
		}

		public override void OnExit()
		{
			if (resetOnExit)
			{
				UIButton.blockWidget = backup;
			}
		}
	}
}
