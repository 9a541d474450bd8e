// The start's step for the sound list: as the match scene's GameScene.Start does, the list is
// created from the packaged asset "Assets/Common/sound/SoundList.prefab" through the asset
// manager, then one loop sound is played as an FSM's FB2SoundPlay would, and what the list shows
// is printed, with the Igaworks component that the DMNative prefab holds.
using System;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static partial class Program
{
	static partial void Sound()
	{
		SoundList.CreateSoundList();
		SoundList list = SoundList.instance;
		Console.WriteLine("sound list: one-shot " + string.Join(", ", list.soundDic.Keys)
			+ "; loop " + string.Join(", ", list.loopSoundDic.Keys));

		FB2SoundPlay play = new FB2SoundPlay();
		play.Fsm = new GameObject("SoundFsm").AddComponent<PlayMakerFSM>().Fsm;
		play.Reset();
		play.soundName = "bgm_game";
		play.soundVolume = 0.8f;
		play.OnEnter();
		Engine.Step();
		AudioSource bgm = list.loopSoundDic["bgm_game"];
		Console.WriteLine("sound: bgm_game playing " + bgm.isPlaying + ", volume " + bgm.volume + ", loop " + bgm.loop
			+ "; DMNative holds Igaworks: " + (FB2Native.native.GetComponent<Igaworks>() != null));
	}
}
