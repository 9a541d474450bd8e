/*
 * These tests cover the hitter's side of a match. They check a swing from touch input, timed
 * against the pitched ball, and the ppBatting message it sends. They also check the replay of an
 * opponent's hit, the flight and judgment of a hit ball, slow motion at the swing's end and the
 * touch area's mapping of drags to bat positions. The match comes from MatchWorld's static
 * helpers. The tests read the EffectImpact FSM's variables to see what the effect side receives.
 */
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static MatchWorld;

public class BattingTests
{
	static FsmVariables Effect
	{
		// Read anew on each use, from the hitter's EffectImpact FSM, where the judgment, timing
		// and hit point of a swing are written.
		get { return Fsm(Hitter.instance, "EffectImpact").FsmVariables; }
	}

	[Fact]
	public void SwingGivesEmptyWithoutABallAndWhiffTooEarlyOrTooLate()
	{
		Start(true);
		Player.instance.StartGame();
		Player.instance.ReadySend();
		Engine.Step(2);
		Recv("ppReadyPlayer");
		Input.mousePosition = new Vector3(640, 360, 0);
		UIGame.instance.TouchPress();
		Assert.True(FallowBat.instance.enabled); // not a pro league: the guide bat follows the ball
		Assert.True(Hitter.instance.character.GetComponent<Animator>().GetBool("Ready"));
		// With no ball pitched, releasing the touch gives an Empty swing and the example effect
		// event, and sends nothing.
		UIGame.instance.TouchRelease();
		Assert.Equal("GAME / EXAMPLE", Fsm(Hitter.instance, "EffectImpact").Fsm.LastEvent);
		Assert.Equal(Hitter.eState.Empty, Hitter.instance.GetState());
		Assert.Equal("ppInitPlayer,ppReadyPlayer", Methods);
		Assert.True(Hitter.instance.character.GetComponent<Animator>().GetBool("Batting"));
		Engine.Run(0.2f);
		Assert.False(FallowBat.instance.enabled);

		// A swing as the ball leaves the hand finds it still far ahead of the zone: a whiff, early.
		_Ball ball = Pitch("fastball", 0.5f);
		// Cleared so the next touch starts a new swing; the swing sets it again.
		Player.instance.IsSwing = false;
		UIGame.instance.TouchPress();
		UIGame.instance.TouchRelease();
		Engine.Step(3);
		Assert.True(Player.instance.IsSwing);
		Assert.Equal("whiff", Effect.GetFsmString("judgment").Value);
		// Timing 1 marks an early swing; the late one below gives -1.
		Assert.Equal(1f, Effect.FindFsmFloat("callHitTiming").Value);
		JSONNode sent = Sent.Last();
		Assert.Equal("ppBatting", sent["method"].Value);
		Assert.Equal((int)Hitter.eState.Whiff, sent["state"].AsInt);
		Hitter.Swing swing = new Hitter.Swing(sent);
		// The ball was still more than 0.6 ahead when the bat reached it.
		Assert.True(swing.hitBallPos.z > 0.6f);
		// The sent batting speed is the user's impact "speed" stat.
		Assert.Equal(PlayerData.user.GetStat(PlayerData.eStat.impact, "speed"), swing.battingSpeed, 4);

		// Once the catcher holds it, the swing is late: a whiff behind the zone.
		ToTheCatcher(ball);
		Player.instance.IsSwing = false;
		UIGame.instance.TouchPress();
		UIGame.instance.TouchRelease();
		Engine.Step(3);
		// A late swing sends a ratioY of -1.
		Assert.Equal(-1f, new Hitter.Swing(Sent.Last()).ratioY);
		Assert.Equal(-1f, Effect.FindFsmFloat("callHitTiming").Value);
	}

	[Fact]
	public void ASwingTimedOnThePitchWithTheBatOnItHits()
	{
		Start(true);
		Player.instance.StartGame();
		Player.instance.ReadySend();
		Engine.Step(2);
		Recv("ppReadyPlayer");
		StrikeZone.instance.targetObj.localPosition = new Vector3(0.15f, -0.2f, 0f);
		_Ball ball = Pitch("slider", 0.5f);
		// A radius of 0 puts the bat exactly on the aimed point, with no random offset.
		TouchArea.instance.BatToTarget(ball.ballThrow, 0f);
		UIGame.instance.TouchPress();
		// The guide bat starts in the middle and follows the ball towards the aimed bat.
		Transform guide = FallowBat.instance.transform, bat = TouchArea.instance.batTM;
		// The guide must close at least a fifth of its distance to the aimed bat within 0.2 s.
		float from = (guide.position - bat.position).magnitude;
		Engine.Run(0.2f);
		Assert.InRange((guide.position - bat.position).magnitude, 0f, from * 0.8f);
		Program.TimedSwing(ball);

		JSONNode sent = Sent.Last();
		Assert.Equal("ppBatting", sent["method"].Value);
		Assert.Equal((int)Hitter.eState.Hit, sent["state"].AsInt);
		Hitter.Swing swing = new Hitter.Swing(sent);
		Assert.InRange(swing.ratioY, -1f, 1f);
		// A hit sends a ratioY within -1 to 1 and a normal pointing mostly along +z.
		Assert.True(swing.hitNormal.z > 0.9f); // the bat's face, towards the field
		Assert.Equal("hit", Effect.GetFsmString("judgment").Value);
		Assert.Equal(swing.hitPoint, Effect.FindFsmVector3("callHitCollPosition").Value);
		Assert.Equal(swing.hitNormal, Effect.FindFsmVector3("callHitCollNormal").Value);
		Assert.Same(ball, Impact.instance.ball);
		// The hit ends the throw and passes the ball to Impact.
		Assert.False(ball.ballThrow.IsThrowActive);
	}

	/// <summary>
	/// A hit ball, put at the hit point and launched as the effect FSM does, rises, falls, lands and
	/// stops by the physics step (each state once, in order, and WaitThrowFixed finishes on it);
	/// where it first came down is judged.
	/// </summary>
	[Theory]
	[InlineData(0f, 110f, "homerun")]
	[InlineData(0f, 70f, "single")]
	[InlineData(60f, 90f, "foul")]
	public void AHitBallFliesLandsStopsAndIsJudgedWhereItLands(float yaw, float power, string judgment)
	{
		Start(false);
		_Ball ball = Pitch("fastball", 0.5f);
		List<_Ball.eState> states = new List<_Ball.eState>();
		ball.callbackState += (b, s) => states.Add(s);
		_Ball.eState[] fly = { _Ball.eState.flyFalldownFirst, _Ball.eState.hitLandFirst, _Ball.eState.flyEnd };
		// Each WaitThrowFixed waits for one ball state and fires "done" when that state is
		// reached.
		System.Func<_Ball.eState, WaitThrowFixed> wait = s => Run<WaitThrowFixed>(a => { a.state = new[] { (int)s }; a.finishEvent = new FsmEvent("done"); });
		WaitThrowFixed[] waits = fly.Select(wait).ToArray();
		ball.SetHitBallPosition(new Vector3(0f, 0.9f, 0.1f));
		ball.MakeFly(new Vector3(0f, 0.9f, 0.1f), Vector3.forward, new Vector2(-25f, yaw), power);
		ball.Fly();
		string judged = null;
		// The ground is judged once, on the first landing, at the flying ball's position.
		ball.callbackState += (b, s) =>
		{
			if (s == _Ball.eState.hitLandFirst)
				judged = Run<FB2GroundJudgment>(a => { a.gameObject = new FsmOwnerDefault(); a.store = new FsmString("j"); }, _BallFly.curBallTM.gameObject).store.Value;
		};
		Assert.True(World.StepUntil(() => states.Contains(_Ball.eState.flyEnd)));
		// Each flight state occurs once and in order, even if other states come in between.
		Assert.Equal(fly, states.Where(s => fly.Contains(s)));
		Assert.All(waits, w => Assert.Equal("done", w.Fsm.LastEvent));
		// A wait for flyEnd created after the stop finishes at once.
		Assert.Equal("done", wait(_Ball.eState.flyEnd).Fsm.LastEvent); // entered after the stop
		Assert.True(ball.ballFly.pathFallDown < ball.ballFly.pathHitFirst);
		// The first landing is a path point on the ground, within 0.1 of height 0, and the scene's
		// own judgment of that point agrees.
		Vector3 landed = ball.ballFly.pathWay[ball.ballFly.pathHitFirst].coor;
		Assert.InRange(landed.y, 0f, 0.1f);
		Assert.Equal(judgment, judged);
		Assert.Equal(judgment, GameScene.instance.CaclJudgment(landed));
		Assert.True(ball.ballFly.GetComponent<Rigidbody>().velocity.magnitude < ball.ballFly.stopVelocity);
	}

	[Fact]
	public void HittingReplaysTheOpponentsHitAndTheBallFlies()
	{
		Start(false);
		_Ball ball = Pitch("slider", 0.3f);
		Vector3 at = ball.ballTM.position;
		// Reading from the asserts below: 1.2 becomes the animator speed, the vector's x 0.2
		// becomes the "Right" float, (0.3, 0.1, 0) becomes the hit position and 0.4 becomes the
		// timing.
		Hitter.Swing swing = new Hitter.Swing(new Vector2(0.2f, -0.1f), 1.2f, new Vector3(0.1f, 0.9f, 0.14f), new Vector3(0.3f, 0.1f, 0f), Vector3.forward, at.z, 0.4f);
		JSONNode msg = JSONNode.Parse(Player.instance.GetComponent<DMGoogleP2P>().MakeData("ppBatting"));
		msg["state"].AsInt = (int)Hitter.eState.Hit;
		msg["skillName"] = "homerunSwing";
		swing.Write(msg);
		// The opponent's message arrives as if received, and the hitter replays it: the state is
		// Hit, the skill FSM is enabled and the pitcher is no longer idle.
		DMGooglePlay.instance.GooRecvP2P(msg);
		Assert.Equal(Hitter.eState.Hit, Hitter.instance.GetState());
		Assert.True(Fsm(Hitter.instance, "homerunSwing").enabled);
		Assert.Equal("false", Tables.rootJson["game"]["pitchingIdle"].Value);
		List<_Ball.eState> states = new List<_Ball.eState>();
		ball.callbackState += (b, s) => states.Add(s);
		Engine.Step(2);
		Animator anim = Hitter.instance.character.GetComponent<Animator>();
		Assert.Equal(1.2f, anim.speed);
		Assert.Equal(0.2f, anim.GetFloat("Right"));
		Assert.Equal("hit", Effect.GetFsmString("judgment").Value);
		Assert.Equal("homerunSwing", Effect.GetFsmString("callSpecialSkill").Value);
		Assert.Same(ball.gameObject, Effect.GetFsmGameObject("ballObject").Value);
		Assert.Equal(new Vector3(0.3f, 0.1f, 0f), Effect.FindFsmVector3("callHitCollPosition").Value);
		Assert.Equal(0.4f, Effect.FindFsmFloat("callHitTiming").Value);
		Assert.Equal("GAME / 배팅", Fsm(Hitter.instance, "EffectImpact").Fsm.LastEvent);
		Assert.Contains(_Ball.eState.hit, states);
		Assert.Same(ball, Impact.instance.ball);

		// The effect FSM then moves the ball to the hit point and makes it fly.
		ball.SetHitBallPosition(new Vector3(0f, 0.9f, 0.2f));
		Near(new Vector3(0f, 0.9f, 0.2f), ball.ballThrow.ballCoor.position);
		JSONNode preview = JSONNode.Parse("{\"ballPosition\":[0,0.9,0.2],\"ballDirection\":[0,0,1],\"impactAngleX\":\"-30\",\"impactAngleY\":\"0\",\"impactPower\":\"144\"}");
		Hitter.instance.ImpactFlyBall(preview);
		Vector3 v = DMData.Json2Vector3(preview["result"]["velocity"].AsArray);
		// An X angle of -30 lifts the ball: 40 × sin 30° gives the 20 of vertical speed.
		Assert.Equal(40f, v.magnitude, 3);
		Assert.Equal(20f, v.y, 3);
		Near(new Vector3(0f, 0.9f, 0.2f), ball.ballFly.transform.position);
		ball.Fly();
		// Flying drops the throw, and the shared fly path object becomes the current ball.
		Assert.Null(ball.ballThrow);
		Assert.Equal(_Ball.eState.flyStart, states.Last());
		Assert.True(_BallData.instance.ballFlyPathObj.activeSelf);
		Assert.Same(_BallData.instance.ballFlyPathObj.transform, _BallFly.curBallTM);
	}

	[Fact]
	public void SlowMotionStopsTheSwingAtItsEnd()
	{
		Start(true);
		_Ball ball = Pitch("fastball", 0.5f);
		CharacterImpact slow = CharacterImpact.GetAdd(Hitter.instance.character);
		Assert.Same(slow, Hitter.instance.character.GetComponent<CharacterImpact>());
		int called = 0;
		// The callback waits until the swing clip passes its end, and it then sets time to half
		// speed.
		slow.WaitImpact(() => called++, false, 0.5f, true);
		Engine.Step(2);
		Play(Hitter.instance, "Hitter.Batting", 0f);
		Engine.Step(4);
		Assert.Equal(0, called);
		Play(Hitter.instance, "Hitter.Batting", 0.6f);
		Engine.Step(2);
		Assert.Equal(0, called); // past half the swing, it plays on
		Play(Hitter.instance, "Hitter.Batting", 0.99f);
		Engine.Step(2);
		Assert.Equal(1, called);
		Assert.False(slow.enabled);
		Assert.True(Hitter.instance.character.GetComponent<Animator>().GetBool("Stop"));
		Assert.Equal(0.5f, Time.timeScale);
		// Slow motion also shrinks the physics step and skips one path point of the flight.
		Assert.Equal(0.0085f, Time.fixedDeltaTime, 5);
		Assert.Equal(1, ball.ballFlyObj.skipPath);

		// Stopping the Animator too takes one more physics step.
		slow.WaitImpact(() => called++, true, 1f, false);
		Play(Hitter.instance, "Hitter.Batting", 0f);
		Engine.Step(4);
		Play(Hitter.instance, "Hitter.Batting", 0.99f);
		Engine.Step(4);
		Assert.Equal(2, called);
		// With the Animator stopped as well, time returns to normal speed.
		Assert.False(Hitter.instance.character.GetComponent<Animator>().enabled);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TouchAreaMapsTheDragAndAimsTheBatAtTheBall()
	{
		Start(true);
		TouchArea area = TouchArea.instance;
		Input.mousePosition = new Vector3(640, 360, 0);
		area.Begin(area.UpdateBattingIcon);
		Vector3 centre = area.batTM.position;
		// A drag far past the area is held at its edge.
		area.UpdateAreaAlpha(new Vector3(5000, 360, 0));
		Assert.Equal(1f, area.areaAlpha.x, 4);
		Assert.Equal(0f, area.areaAlpha.y, 4);
		Assert.Equal(1f, area.jogAlpha.x, 4);
		area.UpdateBattingIcon();
		Assert.Equal(centre.x + 0.25f, area.batTM.position.x, 4);
		Vector3 pos;
		Quaternion angle;
		// An alpha of (1, 0) maps to the same position and roll as the bat icon's.
		area.GetCoorAndAngle(new Vector2(1f, 0f), out pos, out angle);
		Assert.Equal(area.batTM.position, pos);
		Assert.Equal(area.batTM.rotation.eulerAngles.z, angle.eulerAngles.z, 3);

		// Auto aim: the bat goes where the ball is aimed (no random offset with a radius of 0 or less).
		StrikeZone.instance.targetObj.localPosition = new Vector3(0.1f, 0.15f, 0f);
		_Ball ball = Pitch("fastball", 0.5f);
		area.BatToTarget(ball.ballThrow, -1f);
		// The alpha is the target's offset over the half extents: 0.1 / 0.25 = 0.4 and 0.15 / 0.3
		// = 0.5.
		Assert.Equal(0.1f / 0.25f, area.areaAlpha.x, 4);
		Assert.Equal(0.15f / 0.3f, area.areaAlpha.y, 4);
		Assert.Equal(0.1f, area.batTM.position.x, 4);
		Assert.Equal(0.95f, area.batTM.position.y, 4);
		// The bat icon takes the character bat's diameter and proportions.
		CapsuleCollider bat = Hitter.instance.character.batCollider;
		// The icon's x scale is the bat's diameter, and its collider keeps the bat's
		// height-to-radius ratio.
		Assert.Equal(bat.radius * 2f, area.batColl.transform.localScale.x, 5);
		Assert.Equal(bat.height / bat.radius, area.batColl.height / area.batColl.radius, 4);
	}
}
