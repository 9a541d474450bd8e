/*
 * Tests pitching in a scene set up by the MatchWorld helpers. They show that ThrowBall hands the
 * skill and target to the Pitching FSM and reports pitcher and ball states through its callback. A
 * thrown ball crosses the plate within its radius of the aim and is caught. The tests also cover
 * ball setup and unknown skills, speed taken from skill weight, and mirroring for a left ball. The
 * last test follows the player's path from choosing a skill, through touch aiming and timing, to
 * the ppPitching message.
 */
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using static MatchWorld;

public class PitchingTests
{
	[Fact]
	public void ThrowBallWithANamedSkillRunsTheFsmAndTheBallStates()
	{
		Start(false);
		// The target sits off centre, so the FSM's callBallTarget check compares a position that
		// is not the zone's middle.
		StrikeZone.instance.targetObj.localPosition = new Vector3(0.1f, -0.1f, 0f);
		List<string> seen = new List<string>();
		_Ball ball = null;
		// At BallThrow the callback launches the ball. At Windup it keeps the ball, subscribes to
		// its states and throws a fastball at weight 0.5. Every other state only records its name.
		Pitching.instance.ThrowBall("fireball", (state, b) =>
		{
			seen.Add(state.ToString());
			if (state == Pitcher.eState.BallThrow)
				b.ballThrow.Throw(b.transform, Pitching.instance.ballEquip, 1f);
			if (state != Pitcher.eState.Windup)
				return;
			ball = b;
			b.callbackState += (x, s) => seen.Add(s.ToString());
			Assert.NotNull(b.Throw("fastball", 0.5f));
		});
		PlayMakerFSM fsm = Fsm(Pitcher.instance, "Pitching");
		Assert.Equal("GAME / PITCHING", fsm.Fsm.LastEvent);
		Assert.Equal("fireball", fsm.FsmVariables.FindFsmString("callSpecialSkill").Value);
		Assert.Equal(StrikeZone.instance.targetObj.position, fsm.FsmVariables.FindFsmVector3("callBallTarget").Value);
		Assert.True(Catching.instance.GetComponentInChildren<Animator>().GetBool("Ready"));
		Engine.Step(2);
		Assert.Empty(seen); // the pitcher is still in its idle state
		// Windup fires only after the animator enters Pitcher.Pitching.
		Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		Assert.Equal(new[] { "Windup" }, seen);
		Assert.Same(_Ball.curBall, ball);
		Assert.Same(_BallData.instance.transform, ball.transform.parent);
		Assert.False(Pitcher.instance.character.GetComponent<Animator>().GetBool("Ready"));

		Release();
		// "throwStart" arrives through the ball's own callbackState subscription, not through the
		// pitcher callback.
		Assert.Equal(new[] { "Windup", "BallThrow", "throwStart" }, seen);
		Assert.True(ball.ballThrow.IsThrowActive);
		// 132.5 is midway between the 120 and 145 that the theory below finds at weights 0 and 1.
		Assert.Equal(132.5f, ball.ballThrow.curSpeedKm, 3);
		Assert.True(Catching.instance.GetComponentInChildren<Animator>().GetBool("Catching"));
		ToTheCatcher(ball);
		Play(Pitcher.instance, "Pitcher.PitchingIdle");
		Engine.Step();
		Assert.Equal("EndMotion", seen.Last());
		// After EndMotion the pitching callback is cleared.
		Assert.Null(Pitching.instance.callback);
	}

	/// <summary>
	/// A pitch flies from the hand through the aimed point at the plate, within the ball's radius,
	/// on to the catcher, who catches it: each skill at either end of its weight.
	/// </summary>
	[Theory]
	[InlineData("curve", 0f)]
	[InlineData("curve", 1f)]
	[InlineData("slider", 0f)]
	[InlineData("slider", 1f)]
	public void APitchPassesThroughTheAimAndTheCatcherCatchesIt(string skill, float weight)
	{
		Start(true);
		StrikeZone.instance.targetObj.localPosition = new Vector3(0.15f, -0.2f, 0f);
		Vector3 aim = StrikeZone.instance.targetObj.position;
		Time.fixedDeltaTime = 0.004f; // fine steps, so that the ball is seen on both sides of the plate
		_BallThrow thrown = Pitch(skill, weight).ballThrow;
		List<Vector3> path = new List<Vector3>();
		// The cap of 1000 steps at 0.004 s bounds the flight to 4 seconds if no catch happens.
		for (int frame = 0; frame < 1000 && !Catching.instance.IsCatching; frame++)
		{
			path.Add(thrown.ballCoorPivot.position);
			Engine.Step(1, 0.004f);
		}
		// The ball travels toward lower z, so this is the first sample at or past the plate plane.
		int i = path.FindIndex(p => p.z <= aim.z);
		// Linear interpolation by z between the samples either side of the plane; samples at z 0.3
		// and -0.1 with aim.z 0 give t = 0.3 / 0.4 = 0.75.
		Vector3 crossing = Vector3.Lerp(path[i - 1], path[i], (path[i - 1].z - aim.z) / (path[i - 1].z - path[i].z));
		Assert.InRange((crossing - aim).magnitude, 0f, thrown.ballCoor.GetComponent<SphereCollider>().radius);

		Catcher catcher = Catching.instance.GetComponentInChildren<Catcher>();
		Animator anim = catcher.GetComponent<Animator>();
		Assert.True(anim.GetBool("Ready") && anim.GetBool("Catching"));
		Assert.InRange(anim.GetFloat("Y"), -1f, 1f);
		PlayMakerFSM fsm = Catching.instance.GetComponent<PlayMakerFSM>();
		Assert.Equal("GAME / CATCH BALL", fsm.Fsm.LastEvent);
		Assert.Same(thrown.ballCoor.gameObject, fsm.FsmVariables.FindFsmGameObject("callBallObject").Value);
		// A caught ball is re-parented under the catcher's pivotBall.
		Assert.Same(catcher.pivotBall, thrown.ballCoor.parent);
	}

	[Fact]
	public void BallStatesFromInitAndAnUnknownSkill()
	{
		Start(false);
		List<_Ball.eState> seen = new List<_Ball.eState>();
		// A ball prefab instantiated directly, outside any pitch.
		_Ball ball = ((GameObject)Object.Instantiate(_BallData.instance.ballObj)).GetComponent<_Ball>();
		ball.callbackState += (b, s) => seen.Add(s);
		ball.Init();
		Assert.Equal(new[] { _Ball.eState.ballInit }, seen);
		Assert.Same(ball, _Ball.curBall);
		Assert.False(ball.ballThrow.gameObject.activeSelf);

		// An unknown skill yields null and logs its name; "fireball" is also absent from the ball
		// data's skills.
		Assert.Null(ball.Throw("knuckle", 0.5f));
		Assert.Contains(Log, l => l.Contains("Not Find Skill:knuckle"));
		Assert.Null(_BallData.instance.GetSkill("fireball"));
	}

	[Theory]
	[InlineData(false, 0f, 120f)]
	[InlineData(true, 1f, 145f)]
	public void ThrowTakesSpeedFromTheWeightAndMirrorsALeftBall(bool left, float weight, float km)
	{
		Start(false);
		Tables.rootJson["game"]["isLeftBall"].AsBool = left;
		_Ball ball = Pitch("fastball", weight);
		_BallThrow t = ball.ballThrow;
		Assert.Equal(km, t.curSpeedKm, 3);
		Assert.Equal(weight, t.weight);
		// A left ball is mirrored by a pivot x scale of -1.
		Assert.Equal(left ? -1f : 1f, t.transform.Find("pivot").localScale.x);
		float strike = t.strikeTime;
		// A speed scale of 2 doubles the speed and halves strikeTime.
		t.SetBallSpeedScale(2f);
		Assert.Equal(km * 2f, t.curSpeedKm, 3);
		Assert.Equal(strike / 2f, t.strikeTime, 4);
	}

	[Fact]
	public void PlayerAimsTimesAndSendsThePitch()
	{
		Start(false);
		Player player = Player.instance;
		player.StartGame();
		player.ReadySend();
		Engine.Step(2);
		// StartGame and ReadySend, after two steps, send these three messages in this order.
		Assert.Equal("ppInitPlayer,ppReadyPlayer,ppStartTimer", Methods);
		// Clicking a skill button selects that skill for the pitcher.
		UICamera.Notify(UIGame.instance.skillPivot.Find("curve").gameObject, "OnClick", null);
		Assert.Equal("curve", Pitcher.instance.GetSkillName());

		Input.mousePosition = new Vector3(640, 360, 0);
		UIGame.instance.TouchPress();
		Assert.True(Pitcher.instance.character.GetComponent<Animator>().GetBool("Ready"));
		Transform icon = TouchArea.instance.ballTM;
		Vector3 centre = icon.position;
		// Moving the pointer and running 0.75 s drags the aim icon and fills the timing gauge to
		// about half.
		Input.mousePosition = new Vector3(600, 400, 0);
		Engine.Run(0.75f);
		Assert.True(icon.position.x > centre.x && icon.position.y > centre.y);
		float gauge = TouchArea.instance.ballGaugeTW.transform.localScale.x;
		Assert.InRange(gauge, 0.4f, 0.6f);
		Play(Pitcher.instance, "Pitcher.Ready");
		UIGame.instance.TouchRelease();
		PlayMakerFSM fsm = Fsm(Pitcher.instance, "Pitching");
		Assert.Equal(icon.position, StrikeZone.instance.targetObj.position);
		Assert.Equal(gauge, fsm.FsmVariables.FindFsmFloat("setTimingGauge").Value);
		// The perfect-timing mark handed to the FSM is 0.8.
		Assert.Equal(0.8f, fsm.FsmVariables.FindFsmFloat("setTimingPerfect").Value, 4);
		Assert.Equal("GAME / TIMING", fsm.Fsm.LastEvent);
		Assert.False(Pitcher.instance.character.GetComponent<Animator>().GetBool("Ready"));

		// The FSM's judgment of the timing comes back through SendThrowBall.
		float weight = Pitcher.instance.GetSkillWeight();
		Vector3 aim = StrikeZone.instance.targetObj.position;
		player.SendThrowBall(JSONNode.Parse("{\"judgment\":\"good\",\"force\":\"0.7\",\"impactDiameter\":\"0.3\",\"random\":\"0.1\",\"weight\":\"0.5\"}"));
		JSONNode game = Tables.rootJson["game"];
		Assert.Equal("false|true|good|0.7|0.3", string.Join("|", game["readyIdle"].Value, game["pitchingIdle"].Value, game["timing"].Value, game["force"].Value, game["impactDiameter"].Value));
		JSONNode sent = Sent.Last();
		Assert.Equal("ppPitching", sent["method"].Value);
		Assert.Equal("curve", sent["skillName"].Value);
		// The sent skill weight is the skill's own weight times the judgment's weight of 0.5.
		Assert.Equal(weight * 0.5f, sent["skillWeight"].AsFloat, 4);
		Assert.Equal("0.3", sent["impactDiameter"].Value);
		Vector3 spot = DMData.Json2Vector3(sent["position"].AsArray);
		Assert.Equal(spot, StrikeZone.instance.targetObj.position);
		// The spot moves off the aim by at most about 0.1, and only within the zone's plane, since
		// z is kept.
		Assert.InRange((spot - aim).magnitude, 0f, 0.1001f);
		Assert.Equal(aim.z, spot.z);
		fsm.Fsm.SentEvents.Clear();
		// After a further 0.55 s the FSM receives the pitching event.
		Engine.Run(0.55f);
		Assert.Equal("GAME / PITCHING", fsm.Fsm.LastEvent);

		// A "miss" throws at the middle of the zone; a comma-decimal locale sends the weight the same.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { player.SendThrowBall(JSONNode.Parse("{\"judgment\":\"miss\",\"random\":\"0.1\",\"weight\":\"1\"}")); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		// A miss puts the target at the zone's own position.
		Assert.Equal(StrikeZone.instance.transform.position, StrikeZone.instance.targetObj.position);
		// The sent weight again equals the skill weight times 0.5, although this judgment carries
		// a weight of 1.
		Assert.Equal(weight * 0.5f, Sent.Last()["skillWeight"].AsFloat, 4);
	}
}
