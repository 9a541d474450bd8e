/*
 * Plays a sound whose name is built by formatting soundFormat with the string resolved from
 * valueJs, then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
	public class FB2SoundPlayEx : FsmStateAction
	{	
		
		[RequiredField]
		public FsmString soundFormat;
		
		public FsmString valueJs;
		
		public FsmFloat soundVolume;
		
		public FsmFloat delay;
		
		public override void Reset()
		{
			soundFormat = "{0}";
			
			valueJs = "/DB/";
			
			soundVolume = 1.0f;
			
			delay = 0.0f;
		}
		
		public override void OnEnter()
		{
			// Example: format "hit_{0}" with value "3" plays "hit_3". The default "{0}" uses the
			// value unchanged.
			string _sound = string.Format(soundFormat.Value, valueJs.Value.GetStringFromKey(Fsm));
			SoundList.instance.PlaySound(_sound, soundVolume.Value, delay.Value);
			Finish();
		}
	}
}
