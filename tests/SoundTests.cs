/*
 * Tests of SoundList and the PlayMaker sound actions. CreateSoundList followed by one step leaves
 * SoundList.instance loaded, with one-shot sounds in soundDic and looping AudioSources in
 * loopSoundDic. PlaySound and StopSound act after an optional delay, and stopping also disables
 * the source. The action tests rely on the actions reaching the same shared instance.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class SoundTests
{
	static SoundList Fresh()
	{
		World.Fresh();
		SoundList.CreateSoundList();
		// The step lets creation finish before instance is read.
		Engine.Step();
		return SoundList.instance;
	}

	static T Run<T>(System.Action<T> set) where T : FsmStateAction, new()
	{
		PlayMakerFSM pm = new GameObject("fsm").AddComponent<PlayMakerFSM>();
		T a = new T();
		a.Fsm = pm.Fsm;
		a.Reset();
		set(a);
		a.OnEnter();
		// Each sound action must finish inside OnEnter.
		Assert.True(a.Finished);
		return a;
	}

	[Fact]
	public void CreateSoundListLoadsThePrefabFromTheAssetListOnce()
	{
		SoundList list = Fresh();
		Assert.NotNull(list);
		Assert.Equal(new[] { "hit_1", "hit_2" }, list.soundDic.Keys);
		AudioSource bgm = list.loopSoundDic["bgm_game"];
		Assert.Same(list.transform, bgm.transform.parent);
		// The looping source is a copy parented to the list, not the loopSounds[0] entry itself.
		Assert.NotSame(list.loopSounds[0], bgm);
		Assert.True(bgm.loop);
		SoundList.CreateSoundList();
		Engine.Step();
		// A second CreateSoundList leaves a single SoundList in the scene.
		Assert.Single(Object.FindObjectsOfType<SoundList>());
	}

	[Fact]
	public void PlaySoundWaitsItsDelayAndSetsTheVolumeThenStopSoundStopsAndDisables()
	{
		SoundList list = Fresh();
		AudioSource bgm = list.loopSoundDic["bgm_game"];
		// Volume 0.4 with a 0.5 s delay: silent at 0.4 s, playing by 0.6 s.
		list.PlaySound("bgm_game", 0.4f, 0.5f);
		Engine.Run(0.4f);
		Assert.False(bgm.isPlaying);
		Engine.Run(0.2f);
		Assert.True(bgm.isPlaying && bgm.enabled);
		Assert.Equal(0.4f, bgm.volume);
		Assert.False(list.loopSounds[0].isPlaying);
		// The 0.5 s stop delay keeps it playing at 0.4 s; by 0.6 s it is stopped and disabled.
		list.StopSound("bgm_game", 0.5f);
		Engine.Run(0.4f);
		Assert.True(bgm.isPlaying);
		Engine.Run(0.2f);
		Assert.False(bgm.isPlaying || bgm.enabled);
		// With no delay argument, play and a zero-delay stop act at once.
		list.PlaySound("bgm_game", 1f);
		Assert.True(bgm.isPlaying && bgm.enabled);
		list.StopSound("bgm_game", 0f);
		Assert.False(bgm.isPlaying || bgm.enabled);
	}

	[Fact]
	public void SoundActionsPlayAndStopThroughTheSoundList()
	{
		World.Fresh();
		Tables.rootJson["sound"]["bgm"] = "game";
		// soundFormat "bgm_{0}" filled with "game" read from /DB/sound/bgm gives bgm_game.
		Run<FB2SoundPlayEx>(a => { a.soundFormat = "bgm_{0}"; a.valueJs = "/DB/sound/bgm"; a.soundVolume = 0.3f; });
		AudioSource bgm = SoundList.instance.loopSoundDic["bgm_game"];
		Assert.True(bgm.isPlaying);
		Assert.Equal(0.3f, bgm.volume);
		Run<FB2SoundStop>(a => a.soundName = "bgm_game");
		Assert.False(bgm.isPlaying);
		Run<FB2SoundPlay>(a => a.soundName = "cheer");
		Assert.True(SoundList.instance.loopSoundDic["cheer"].isPlaying);
		// A one-shot name must also finish without error.
		Run<FB2SoundPlay>(a => a.soundName = "hit_1");
	}

	[Fact]
	public void UnknownNamesAndOneShotStopsChangeNothing()
	{
		SoundList list = Fresh();
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		System.Action<string> add = log.Add;
		Engine.Logged += add;
		try
		{
			list.PlaySound("nothing", 1f, 0.5f);
			list.StopSound("nothing", 1f);
			list.StopSound("hit_1", 0f);
			// 1.5 s covers both 1 s delays, and the log must stay empty.
			Engine.Run(1.5f);
		}
		finally
		{
			Engine.Logged -= add;
		}
		Assert.Empty(log);
		foreach (AudioSource s in list.loopSoundDic.Values)
			Assert.False(s.isPlaying);
	}
}
