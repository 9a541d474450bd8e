/*
 * Tests how a landing point, a fly ball and a pitch are judged, and how the catcher waits for the
 * hitter. Each test sets up a match through the statically imported MatchWorld helpers (Start,
 * Run, Pitch, Fsm, Near) and then checks the scene singletons directly. PlayMaker actions such as
 * FB2GroundJudgment and FB2FlyJudgment run as one state of a new FSM. Their stored strings and the
 * FSM's LastEvent are compared with what GameScene and StrikeZone compute themselves.
 */
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static MatchWorld;

public class JudgementTests
{
	/// <summary>
	/// The same point is judged twice, once by GameScene.CaclJudgment and once by FB2GroundJudgment
	/// on a ball object placed there, and the two must agree.
	/// </summary>
	[Theory]
	[InlineData(20f, 0f, 10f, "foul")]   // behind the right foul line
	[InlineData(-20f, 5f, 10f, "foul")]  // behind the left one
	[InlineData(1f, 4f, 2f, "foul")]     // inside the foul circle, whatever the height
	[InlineData(0f, 0f, 70f, "homerun")] // behind the centre fence
	[InlineData(-35f, 0f, 50f, "homerun")]
	[InlineData(5f, 0f, 40f, "single")]
	public void LandingIsFoulHomerunOrSingle(float x, float y, float z, string judgment)
	{
		Start(true);
		Vector3 at = new Vector3(x, y, z);
		Assert.Equal(judgment, GameScene.instance.CaclJudgment(at));
		GameObject ball = new GameObject("ball");
		ball.transform.position = at;
		// The default FsmOwnerDefault makes the action judge its FSM's owner, which is the ball
		// passed to Run.
		FB2GroundJudgment ground = Run<FB2GroundJudgment>(a => { a.gameObject = new FsmOwnerDefault(); a.store = new FsmString("j"); }, ball);
		Assert.Equal(judgment, ground.store.Value);
		// CheckFoul is expected only for foul landings with |x| > z: (20,0,10) gives true, while
		// (1,4,2) inside the foul circle gives false because 1 < 2.
		Assert.Equal(judgment == "foul" && Mathf.Abs(x) > z, GameScene.instance.CheckFoul(at));
	}

	/// <summary>
	/// Only the tables and the scene are loaded here, without Program.SetupMatch, so (0,0,70) is
	/// expected as a single, whereas after setup it is a homerun; the foul at (30,0,20) holds
	/// either way.
	/// </summary>
	[Fact]
	public void FenceCountsOnlyAfterInitScene()
	{
		Tables();
		MatchWorld.Scene();
		Assert.Equal("single", GameScene.instance.CaclJudgment(new Vector3(0, 0, 70)));
		Assert.Equal("foul", GameScene.instance.CaclJudgment(new Vector3(30, 0, 20)));
	}

	[Fact]
	public void FlyJudgmentCallsAFoulOnceTheBallIsOut()
	{
		Start(true);
		FsmEvent foul = new FsmEvent("GAME / FOUL");
		// The three actions share one foul event but use the default, 4 and 10 judgment distances,
		// so a single fly ball checks the threshold from both sides.
		FB2FlyJudgment fly = Run<FB2FlyJudgment>(a => { a.store = new FsmString("j"); a.sendEventJudgment = foul; a.everyFrame = true; });
		FB2FlyJudgment near = Run<FB2FlyJudgment>(a => { a.judgmentDistance = 4f; a.store = new FsmString("j"); a.sendEventJudgment = foul; a.everyFrame = true; });
		FB2FlyJudgment far = Run<FB2FlyJudgment>(a => { a.judgmentDistance = 10f; a.store = new FsmString("j"); a.sendEventJudgment = foul; a.everyFrame = true; });
		Assert.Null(fly.Fsm.LastEvent); // no fly ball yet
		_Ball ball = Pitch("curve", 0.5f);
		ball.MakeFly(new Vector3(9f, 1f, 3f), Vector3.forward, Vector2.zero, 100f);
		ball.Fly();
		fly.OnUpdate();
		near.OnUpdate();
		far.OnUpdate();
		Assert.Equal("foul", fly.store.Value);
		Assert.Equal("GAME / FOUL", fly.Fsm.LastEvent);
		Assert.Equal("GAME / FOUL", near.Fsm.LastEvent); // 9.5 out, past 4
		Assert.Null(far.Fsm.LastEvent); // within 10
	}

	[Fact]
	public void StrikeOrBallByTheTargetInTheZone()
	{
		// The 0.5 × 0.6 zone gives half-widths of 0.25 and 0.3: x 0.25 is a strike but 0.26 is
		// not, and y 0.31 falls outside.
		Start(true);
		StrikeZone zone = StrikeZone.instance;
		Assert.Equal(new Vector2(0.5f, 0.6f), zone.strikeZone);
		JSONClass json = new JSONClass();
		foreach (var (x, y, strike) in new[] { (0.25f, -0.3f, true), (-0.1f, 0.1f, true), (0.26f, 0f, false), (0f, 0.31f, false) })
		{
			zone.targetObj.localPosition = new Vector3(x, y, 0.2f);
			Assert.Equal(strike, zone.IsTargetStrike());
			zone.IsBallCheck(json);
			// IsBallCheck writes isBall as the bool's string, "True" or "False", the opposite of
			// the strike result.
			Assert.Equal((!strike).ToString(), json["isBall"].Value);
		}
		// Both expected values fit the distance divided by 1.5 with no clamping at either end:
		// 0.75 gives 0.5 and -3 gives -2.
		Assert.Equal(0.5f, zone.GetRatioFromDistance(0.75f), 4);
		Assert.Equal(-2f, zone.GetRatioFromDistance(-3f), 4);
		zone.Show(false);
		Assert.False(zone.transform.Find("StrikeZone_00").gameObject.activeSelf);
		// The impact effect samples strike or ball.
		Impact.instance.SendEvent("notSwing", null);
		Assert.Equal("ball", Fsm(Hitter.instance, "EffectImpact").FsmVariables.GetFsmString("callString_ball_strike").Value);
	}

	[Fact]
	public void StrikeMarkShowsWhereTheBallCrossesTheTarget()
	{
		// With the first pair of values the mark stays hidden, and only the second call shows it.
		// It sits 0.05 along z from the target and is expected to be inactive again after 5.1 s.
		Start(true);
		Vector3 target = new Vector3(0.1f, 0.9f, 0f);
		StrikeZone.instance.EffectStrikeTargetMark(0.5f, 0.2f, target);
		Assert.Null(GameObject.Find("/StrikeMark")); // hidden until the ball crosses
		StrikeZone.instance.EffectStrikeTargetMark(0.2f, -0.1f, target);
		GameObject mark = GameObject.Find("/StrikeMark");
		Assert.True(mark.GetComponent<ParticleSystem>().isPlaying);
		Near(new Vector3(0.1f, 0.9f, 0.05f), mark.transform.position); // the hitter's side
		Engine.Run(5.1f);
		Assert.False(mark.activeSelf);
	}

	/// <summary>
	/// A fork is pitched from just in front of the catcher. The catch waits for the hitter's state:
	/// NotSwing and Whiff are caught, Hit is not, and Catching disables itself in every case.
	/// </summary>
	[Theory]
	[InlineData(Hitter.eState.NotSwing, true)]
	[InlineData(Hitter.eState.Whiff, true)]
	[InlineData(Hitter.eState.Hit, false)]
	public void PitchersCatcherWaitsForTheHitter(Hitter.eState hitter, bool caught)
	{
		Start(false);
		Pitch("fork", 0.2f, Catching.instance.transform.position + new Vector3(0f, 0.8f, 0.3f));
		Engine.Step(2);
		Assert.False(Catching.instance.IsCatching);
		Assert.True(Catching.instance.enabled);
		Hitter.instance.Hitting(hitter, new Hitter.Swing());
		Hitter.instance.enabled = false;
		Engine.Step();
		Assert.Equal(caught, Catching.instance.IsCatching);
		Assert.False(Catching.instance.enabled);
		PlayMakerFSM effect = Fsm(Hitter.instance, "EffectImpact");
		// The effect's judgment stays empty right after the catch and is expected to read
		// "notSwing" only after 0.6 s, and only when the hitter did not swing.
		Assert.Equal("", effect.FsmVariables.GetFsmString("judgment").Value);
		Engine.Run(0.6f);
		Assert.Equal(hitter == Hitter.eState.NotSwing ? "notSwing" : "", effect.FsmVariables.GetFsmString("judgment").Value);
	}
}
