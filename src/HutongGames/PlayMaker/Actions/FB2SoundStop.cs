/*
 * On entering, asks SoundList to stop the named sound after the given delay, then finishes at once
 * without waiting.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
	public class FB2SoundStop : FsmStateAction
	{	
		
		[RequiredField]
		public FsmString soundName;
		
	
		public FsmFloat delay;
		
		public override void Reset()
		{
			soundName = string.Empty;
								
			delay = 0.0f;
		}
		

		
		public override void OnEnter()
		{
			SoundList.instance.StopSound(soundName.Value, delay.Value);
			Finish();
		}
	}
}
