/*
 * Copies the horizontal and vertical scroll bar values of an NGUI scroll view into FSM float
 * variables, once on entry or on every update with everyFrame. The target and its UIScrollView are
 * checked first, and the action logs a warning and finishes early if either is missing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	[ActionCategory("NGUI")]
	public class NguiScrollViewPositionGet : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(UIScrollView))]
		[Tooltip("The GameObject on which there is a UILabel")]
		public FsmOwnerDefault gameObject;
		[UIHint(UIHint.Variable)]
		public FsmFloat horizontalValue;
		[UIHint(UIHint.Variable)]
		public FsmFloat verticalValue;
		public bool everyFrame;

		private UIScrollView uiProgress;

		public override void Reset()
		{
			gameObject = null;
			horizontalValue = new FsmFloat { UseVariable=true};
			verticalValue = new FsmFloat { UseVariable=true};
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				LogWarning("no gameObject");
                Finish();
				return;
			}
			uiProgress = go.GetComponent<UIScrollView>();
			if (uiProgress == null)
			{
				LogWarning("no UILabel");
                Finish();
				return;
            }
            OnUpdate();
            if (!everyFrame)
            {
                Finish();
            }
		}

		public override void OnUpdate()
		{
            // Only variables that are set are written, and a None field skips that axis, so either
            // value can be read alone.
            if (!verticalValue.IsNone) { verticalValue.Value = uiProgress.verticalScrollBar.value; }
            if (!horizontalValue.IsNone) { horizontalValue.Value = uiProgress.horizontalScrollBar.value; }
			// Runs after the values are read, so the stored numbers are the bar positions from
			// before this call.
			uiProgress.UpdatePosition();
		}
	}
}
