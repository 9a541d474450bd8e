/*
 * Pushes FSM float values into the horizontal and vertical scroll bars of an NGUI scroll view and
 * then repositions the view, once on entry or, with everyFrame, on every update. If the target or
 * its UIScrollView is missing, it logs a warning and finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	[ActionCategory("NGUI")]
	public class NguiScrollViewPosition : FsmStateAction
	{
		[CheckForComponent(typeof(UIScrollView))]
		[Tooltip("The GameObject on which there is a UILabel")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmFloat horizontalValue;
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
            // A variable left as None leaves that bar untouched, so one axis can be driven without
            // the other.
            if (!verticalValue.IsNone) { uiProgress.verticalScrollBar.value = verticalValue.Value; }
            if (!horizontalValue.IsNone) { uiProgress.horizontalScrollBar.value = horizontalValue.Value; }
			// Runs after both bars are written, so one reposition covers both axes.
			uiProgress.UpdatePosition();
		}
	}
}
