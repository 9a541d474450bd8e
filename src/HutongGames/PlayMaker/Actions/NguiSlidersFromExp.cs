/*
 * Reads two integers by JSON key, shows them as "exp / max" on the optional label and sets the
 * progress bar to their ratio.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	public class NguiSlidersFromExp : FsmStateAction
	{
		[RequiredField]
		public UIProgressBar progress;
		public UILabel label;
		public FsmString expJs;
		public FsmString maxJs;

		public override void Reset()
		{
			progress = null;
			label = null;
			expJs = "/JS/";
			maxJs = "/JS/";
		}

		public override void OnEnter()
		{
			int exp = DMData.toInt( JsonPlaymaker.GetStringFromKey(expJs.Value, Fsm) );
			int max = DMData.toInt( JsonPlaymaker.GetStringFromKey(maxJs.Value, Fsm) );

			if (label != null)
			{
				label.text = string.Format("{0} / {1}", exp, max);
			}
			// Float division: exp 30 and max 120 give 0.25, and a max of 0 gives infinity, or NaN
			// when exp is also 0.
			progress.value = (float)exp / (float)max;
			Finish();
		}
	}
}
