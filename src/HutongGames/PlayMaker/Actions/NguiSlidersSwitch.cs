/*
 * Drives a row of sliders from a single TweenValue: the whole-number part of the tween's current
 * value picks the slider being filled, and the fractional part is that slider's fill. OnEnter
 * caches the UISlider components and moves the tween from its old end value to the number read by
 * key. It then installs a callback that runs on each tween step. When the integer step changes,
 * MaxWidgetActive shows the marker widgets and fills the sliders below the step, and it hides and
 * clears those above.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("NGUI")]
	public class NguiSlidersSwitch : FsmStateAction {
		[RequiredField]
		public TweenValue value;
		public FsmString jsTo;

		[CompoundArray("SliderLists", "UISlider", "Max Widget")]
		[RequiredField]
		public FsmGameObject[] sliders;
		public FsmGameObject[] maxWidget;
		public FsmEvent finishEvent;
		UISlider[] uiSliders;
		/// <summary>
		/// Step seen on the previous callback, so MaxWidgetActive runs only when the step changes.
		/// </summary>
		int oldTo;

		public override void Reset()
        {
            jsTo = "/JS/";
			value = null;
			sliders = null;
			maxWidget = null;
			finishEvent = null;
		}

		public override void OnEnter()
        {
			uiSliders = new UISlider[sliders.Length];
			for(int i=-1; ++i<sliders.Length;)
				uiSliders[i] = sliders[i].Value.GetComponent<UISlider>();
			oldTo = (int)value.to;
			value.from = value.to;
            value.to = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsTo.Value, Fsm));
			value.ResetToBeginning ();
			value.PlayForward ();
			value.callbackObject = delegate {
				// The step is clamped to 0..maxWidget.Length. For example, thisVlaue 2.3 gives
				// step 2, so slider 2 is set to 0.3.
				var step = Mathf.Clamp((int)value.thisVlaue, 0, maxWidget.Length);
				if(step != oldTo)
				{
					MaxWidgetActive(step);
				}
				if(step < maxWidget.Length)
					uiSliders[step].value = value.thisVlaue - step;
                oldTo = step;
				// The finish event fires only when the current value equals the end value exactly.
				if(value.to == value.thisVlaue && finishEvent != null)
					Fsm.Event(finishEvent);
			};
			Finish ();
		}

		/// <summary>
		/// Entries below activeCount get their widget shown and their slider set full. Entries from
		/// activeCount on get their widget hidden, and every entry except the one at activeCount
		/// gets slider 0, which leaves the filling slider to the caller. Entries with no widget are
		/// skipped entirely.
		/// </summary>
		void MaxWidgetActive(int activeCount)
        {
			for(int i=-1; ++i<activeCount;)
				if(!maxWidget[i].IsNone && maxWidget[i].Value != null)
                {
					maxWidget[i].Value.SetActive(true);
					uiSliders[i].value = 1;
				}
			for(int i=activeCount-1; ++i<maxWidget.Length;)
				if(!maxWidget[i].IsNone && maxWidget[i].Value != null)
                {
					maxWidget[i].Value.SetActive(false);
					if(i!=activeCount)
						uiSliders[i].value = 0;
				}
		}
	}
}
