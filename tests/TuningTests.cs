using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using static MatchWorld;

/// <summary>
/// The tuning screens on the match scene, as a tuning scene would hold them, driven by pressing
/// their GUI buttons (Engine.PressButton) in the frame's GUI pass.
/// </summary>
public class TuningTests
{
	static void Press(string button)
	{
		Engine.PressButton(button);
		Engine.Step();
	}

	/// <summary>The costume preview's picker with the FSM variables it sets.</summary>
	static PlayMakerFSM Costume()
	{
		GameObject picker = new GameObject("costume");
		PlayMakerFSM fsm = picker.AddComponent<PlayMakerFSM>();
		fsm.FsmVariables.StringVariables = new[] { new FsmString("characterID"), new FsmString("batID"), new FsmString("catcherID") };
		picker.AddComponent<Custumer>();
		Engine.Step();
		return fsm;
	}

	[Fact]
	public void PressedButtonsPitchSwitchTheViewAndPickFromTheLists()
	{
		Start(true);
		GameObject tools = new GameObject("tools");
		tools.SetActive(false);
		PlayEditor play = tools.AddComponent<PlayEditor>();
		HitterEditor hitting = tools.AddComponent<HitterEditor>();
		PitcherEditor pitching = tools.AddComponent<PitcherEditor>();
		pitching.enabled = false;
		play.hitterCamera = GameObject.Find("/CameraHitter");
		play.pitcherCamera = GameObject.Find("/CameraPitcher");
		tools.SetActive(true);
		Engine.Step();

		// HitterEditor: a skill's button makes the pitcher throw it once the pitcher is ready.
		Press("Pitching curve");
		Assert.Empty(_BallData.instance.GetComponentsInChildren<_Ball>());
		Play(Pitcher.instance, "Pitcher.Ready");
		Engine.Step();
		Assert.Single(_BallData.instance.GetComponentsInChildren<_Ball>());
		Assert.Equal("GAME / PITCHING", Fsm(Pitcher.instance, "Pitching").Fsm.LastEvent);
		Assert.Equal(110f, hitting.ballSpeedKM); // curve at the slider's full weight

		// PlayEditor: the view switch, then a character from the list goes to the side shown.
		Press("Change Pitching");
		Assert.False(play.hitterCamera.activeSelf);
		Assert.True(play.pitcherCamera.activeSelf);
		Assert.True(pitching.enabled);
		Assert.False(hitting.enabled);
		Press("Hong Gildong");
		Assert.Equal("h00", Pitcher.instance.character.chaID); // was h01

		// Custumer: a pick from its list is handed to its FSM.
		play.IsShowGUI = false;
		PlayMakerFSM costume = Costume();
		Press("Kim Younghee");
		Assert.Equal("h01", costume.FsmVariables.FindFsmString("characterID").Value);
		Assert.Equal("UI / SET CHARACTER", costume.Fsm.LastEvent);
	}

	[Fact]
	public void ThePickersListsCycleAndEachPickGoesToItsVariable()
	{
		MatchWorld.Tables();
		PlayMakerFSM costume = Costume();
		Press("Character List");
		Press("Metal bat");
		Assert.Equal("bat02", costume.FsmVariables.FindFsmString("batID").Value);
		Assert.Equal("UI / SET BAT", costume.Fsm.LastEvent);
		Press("Bat List");
		Press("Catcher Choi");
		Assert.Equal("c01", costume.FsmVariables.FindFsmString("catcherID").Value);
		Assert.Equal("UI / SET CATCHER", costume.Fsm.LastEvent);
		Press("Catcher List");
		Press("Hong Gildong");
		Assert.Equal("h00", costume.FsmVariables.FindFsmString("characterID").Value);
		Assert.Equal("UI / SET CHARACTER", costume.Fsm.LastEvent);
	}
}
