/*
 * On entering, asks SoundList to play the named sound with the given volume and delay, then
 * finishes at once without waiting for playback.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
	public class FB2SoundPlay : FsmStateAction
	{	
		
		[RequiredField]
		public FsmString soundName;
		
		public FsmFloat soundVolume;
		
		public FsmFloat delay;
		
		public override void Reset()
		{
			soundName = string.Empty;
			
			soundVolume = 1.0f;
			
			delay = 0.0f;
		}
		

		
		public override void OnEnter()
		{
			SoundList.instance.PlaySound(soundName.Value, soundVolume.Value, delay.Value);
			Finish();
		}
	}
}
