using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	[ActionCategory("NGUI")]
	public class NguiScrollBarPosition : FsmStateAction
	{
		[CheckForComponent(typeof(UIScrollBar))]
		[Tooltip("The GameObject on which there is a UIScrollBar")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmFloat setValue;
		public bool everyFrame;

		private UIScrollBar uiBar;

		public override void Reset()
		{
			gameObject = null;
			setValue = new FsmFloat { UseVariable=true};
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
			uiBar = go.GetComponent<UIScrollBar>();
			if (uiBar == null)
			{
				LogWarning("no UILabel");
				Finish();
				return;
			}
			// Runs once on entry so the first change lands this frame; with everyFrame it keeps
			// going in later updates.
			OnUpdate();
            if (!everyFrame)
            {
                Finish();
            }
		}

		public override void OnUpdate()
		{
			// With everyFrame, setValue is a rate per second: it is scaled by frame time and added,
			// so 0.5 moves the bar by half its range over one second. Without it, it is the position.
			uiBar.value = everyFrame ? uiBar.value + setValue.Value * Time.deltaTime : setValue.Value;
			// Pushes the new value to the bar's visuals at once instead of waiting for NGUI's own
			// update.
			uiBar.ForceUpdate();
		}
	}
}
