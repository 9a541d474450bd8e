/*
 * Drives a two-sided match through the messages the local Player sends and receives, and through
 * the FSM actions and scene objects that react to them. Start from MatchWorld builds the scene,
 * with the argument choosing the local side: true in the hitter tests, false in the pitcher ones.
 * Recv feeds in a peer message by method name plus extra JSON fields. Methods and Sent show what
 * went out. Readiness, timers, ball flights and render captures only move on frames, so each test
 * steps the engine (Engine.Step, Engine.Run). Pitcher animator states are set with Play to reach
 * the states the code waits for.
 */
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static MatchWorld;

public class TurnProtocolTests
{
	[Fact]
	public void PitcherGetsReadyStartsTheTimerAndTradesTheJudgment()
	{
		// The local side pitches here.
		Start(false);
		Player player = Player.instance;
		// The peer's init message sets game/isEnemyInit before the local game starts.
		Recv("ppInitPlayer");
		Assert.Equal("true", Tables.rootJson["game"]["isEnemyInit"].Value);
		player.StartGame();
		Assert.Equal(Pitcher.instance.transform.position, TouchArea.instance.transform.position);
		// Ready waits for the pitcher's idle state.
		Play(Pitcher.instance, "Pitcher.Ready");
		// Three frames in Ready are enough to show that nothing beyond the initial message goes
		// out yet.
		player.ReadySend();
		Engine.Step(3);
		Assert.Equal("ppInitPlayer", Methods);
		Play(Pitcher.instance, "Pitcher.PitchingIdle");
		Engine.Step();
		// Once the pitcher idles, the ready and timer messages leave in the same frame. At the
		// same time readyIdle is set, the Time FSM starts, the strike zone appears and the
		// hitter's Ready flag is raised.
		Assert.Equal("ppInitPlayer,ppReadyPlayer,ppStartTimer", Methods);
		Assert.Equal("true", Tables.rootJson["game"]["readyIdle"].Value);
		Assert.True(Fsm(UIGame.instance, "Time").enabled);
		Assert.True(StrikeZone.instance.transform.Find("StrikeZone_00").gameObject.activeSelf);
		Assert.True(Hitter.instance.character.GetComponent<Animator>().GetBool("Ready"));
		// The timer runs out: the pitch goes with a full gauge.
		player.TimeOver();
		Assert.Equal(1f, Fsm(Pitcher.instance, "Pitching").FsmVariables.FindFsmFloat("setTimingGauge").Value);
		Assert.False(UIGame.instance.skillPivot.gameObject.activeSelf);
		// The touch area's ball marker is placed on the strike zone's target.
		Assert.Equal(StrikeZone.instance.targetObj.position, TouchArea.instance.ballTM.position);
		Play(Pitcher.instance, "Pitcher.Ready");
		Engine.Step();
		Assert.Equal("GAME / TIMING", Fsm(Pitcher.instance, "Pitching").Fsm.LastEvent);

		// The judgment rides on the latest outgoing message.
		player.SendJudgment("homerun");
		Assert.Equal("homerun", Sent.Last()["judgment"].Value);
		// The wait action finishes on OnUpdate, not on enter, and only after a judgment has
		// arrived.
		FB2WaitHitJudgment wait = Run<FB2WaitHitJudgment>(a => { a.store = new FsmString("j"); a.finish = new FsmEvent("done"); });
		Assert.Null(wait.Fsm.LastEvent);
		Recv("ppJudgment", ",\"judgment\":\"foul\"");
		Recv("ppJudgment", ",\"judgment\":\"single\""); // the same message again in one round is dropped
		// The first judgment of the round, foul, is the one stored, and the action finishes.
		wait.OnUpdate();
		Assert.Equal("foul", wait.store.Value);
		Assert.Equal("done", wait.Fsm.LastEvent);
		Recv("ppReadyPlayer"); // a new round clears the guard
		Recv("ppJudgment", ",\"judgment\":\"single\"");
		Assert.Equal("single", player.recvJudgment);
		// Sending ready clears the received judgment, so a stale judgment cannot finish the next
		// round's wait.
		player.ReadySend();
		Assert.Null(player.recvJudgment);
	}

	[Fact]
	public void HitterReceivesThePitchAndReportsNoSwing()
	{
		// The local side hits here.
		Start(true);
		Player player = Player.instance;
		player.StartGame();
		player.ReadySend();
		// The local ready goes out, but the skill panel stays hidden until the peer's ready
		// arrives.
		Engine.Step(2);
		Assert.Equal("ppInitPlayer,ppReadyPlayer", Methods);
		Assert.False(UIGame.instance.skillPivot.gameObject.activeSelf); // waits for the pitcher
		Recv("ppReadyPlayer");
		Assert.True(UIGame.instance.skillPivot.gameObject.activeSelf);
		Recv("ppStartTimer");
		Assert.True(Fsm(UIGame.instance, "Time").enabled);

		// One pitch message carries the skill, its weight, the target position, the timing
		// judgment, force, time and impact size.
		string pitch = ",\"skillName\":\"slider\",\"skillWeight\":\"0.4\",\"position\":[0.1,0.7,0],\"judgment\":\"miss\",\"force\":\"0.9\",\"time\":\"3\",\"impactDiameter\":\"0.5\"";
		Recv("ppPitching", pitch);
		// A second pitch in the same round is ignored, so slider stays the pitcher's skill.
		Recv("ppPitching", pitch.Replace("slider", "curve"));
		Assert.Equal("slider", Pitcher.instance.GetSkillName());
		Assert.Equal(0.4f, Pitcher.instance.GetSkillWeight());
		Assert.Equal("UI / MISS", PlayMakerFSM.FindFsmOnGameObject(GameObject.Find("/UIEmoticon"), "FSM").Fsm.LastEvent);
		// The pitch's judgment, force and time land under game, and readyIdle is reset to false
		// for the next round.
		Assert.Equal("miss|0.9|3|false", string.Join("|", Tables.rootJson["game"]["timing"].Value, Tables.rootJson["game"]["force"].Value, Tables.rootJson["game"]["time"].Value, Tables.rootJson["game"]["readyIdle"].Value));
		Near(new Vector3(0.1f, 0.7f, 0f), StrikeZone.instance.targetObj.position);
		Assert.True(Fsm(UIGame.instance, "Time").FsmVariables.FindFsmBool("setEndTime").Value);
		// Ready, then Pitching, lets the pitcher's FSM launch the ball that the message described.
		Play(Pitcher.instance, "Pitcher.Ready");
		Engine.Step(2);
		Assert.Equal("GAME / PITCHING", Fsm(Pitcher.instance, "Pitching").Fsm.LastEvent);
		Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		_Ball ball = _Ball.curBall;
		Assert.Equal("slider", ball.ballThrow.actSkill.key);
		Release();
		// Outside the pro league the bat is aimed at the ball; the press control gets ready.
		Assert.NotEqual(Vector2.zero, TouchArea.instance.areaAlpha);
		Assert.True(UIGame.instance.IsDisableBattingSkill);
		ToTheCatcher(ball); // the throw ends at the catcher; the no-swing report waits
		Assert.True(Catching.instance.IsCatching);
		Assert.Equal("ppInitPlayer,ppReadyPlayer", Methods);
		// The no-swing ppBatting report goes out within 0.6 seconds after the catch.
		Engine.Run(0.6f);
		Assert.Equal("ppBatting", Sent.Last()["method"].Value);
		Assert.Equal((int)Hitter.eState.NotSwing, Sent.Last()["state"].AsInt);
		Assert.Equal("notSwing", Fsm(Hitter.instance, "EffectImpact").FsmVariables.GetFsmString("judgment").Value);
		// A Unity object that has been destroyed compares equal to null with ==, so this shows the
		// ball was destroyed.
		Assert.True(ball == null);
		Assert.False(FallowBat.instance.enabled);
	}

	[Fact]
	public void SidesSwapBetweenHalves()
	{
		Start(true);
		// Set before the switch to show that the readiness flag survives it.
		Player.instance.IsEnemyReady = true;
		// The switch moves the Player component from the hitter to the pitcher object. It swaps
		// the characters and animator controllers between the two sides and shows the bat only on
		// the hitter.
		Run<FB2HitterPitcherSwitch>(a => { });
		Engine.Step();
		Player player = Player.instance;
		Assert.Same(Pitcher.instance.GetComponent<Player>(), player);
		Assert.Same(Pitcher.instance, player.athlete);
		Assert.True(player.IsEnemyReady);
		Assert.Null(Hitter.instance.GetComponent<Player>());
		Assert.Equal("h00", Pitcher.instance.character.chaID);
		Assert.Equal("h01", Hitter.instance.character.chaID);
		Assert.Equal("controlpitcher", Pitcher.instance.character.GetComponent<Animator>().runtimeAnimatorController.name);
		Assert.Equal("controlhitter", Hitter.instance.character.GetComponent<Animator>().runtimeAnimatorController.name);
		Assert.False(Pitcher.instance.character.GetPivot(Character.eEquip.bat).gameObject.activeSelf);
		Assert.True(Hitter.instance.character.GetPivot(Character.eEquip.bat).gameObject.activeSelf);
		// The switch sends a second init, and the peer's answering init sets isEnemyInit again.
		Assert.Equal("ppInitPlayer,ppInitPlayer", Methods);
		Recv("ppInitPlayer");
		Assert.Equal("true", Tables.rootJson["game"]["isEnemyInit"].Value);
	}

	[Fact]
	public void PitchMarksShiftAndTakeTheNewestSpot()
	{
		// Three hidden marks at z 5 under one parent, plus three textures named 1 to 3 on the
		// owning FSM.
		Start(true);
		GameObject marks = new GameObject("marks");
		for (int i = 0; i < 3; i++)
		{
			GameObject m = new GameObject(i.ToString());
			m.transform.parent = marks.transform;
			m.transform.localPosition = new Vector3(i, 0f, 5f);
			m.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
			m.SetActive(false);
		}
		GameObject owner = new GameObject("owner");
		PlayMakerFSM pm = owner.AddComponent<PlayMakerFSM>();
		pm.FsmVariables.TextureVariables = new[] { "1", "2", "3" }.Select(n => new FsmTexture(n) { Value = new Texture2D(1, 1, TextureFormat.RGBA32, false) }).ToArray();
		FsmInt count = new FsmInt("count");
		// Four spots into a limit of three: each add moves older marks one child down and puts the
		// newest spot on child 0, so the first spot drops out. The marks take the target's x and y
		// but keep their own z of 5.
		foreach (Vector3 spot in new[] { new Vector3(0.1f, 0.7f, 0f), new Vector3(-0.2f, 0.9f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0.3f, 0.5f, 0f) })
		{
			StrikeZone.instance.targetObj.position = spot;
			// Built by hand so it runs in pm, the FSM that holds the texture variables.
			FB2_AddBallOrder add = new FB2_AddBallOrder { Fsm = pm.Fsm };
			add.Reset();
			add.gameObject = new FsmGameObject("m") { Value = marks };
			add.ballTarget = new FsmGameObject("t") { Value = StrikeZone.instance.targetObj.gameObject };
			add.markCount = count;
			add.maxCount = 3;
			add.OnEnter();
		}
		Assert.Equal(3, count.Value);
		Transform newest = marks.transform.Find("0");
		Near(new Vector3(0.3f, 0.5f, 5f), newest.position);
		Near(new Vector3(0f, 1f, 5f), marks.transform.Find("1").position);
		Near(new Vector3(-0.2f, 0.9f, 5f), marks.transform.Find("2").position);
		// The textures run in reverse order of the marks: the newest mark gets texture 3 and the
		// oldest kept one texture 1.
		Assert.Same(pm.FsmVariables.FindFsmTexture("3").Value, newest.GetComponent<Renderer>().material.mainTexture);
		Assert.Same(pm.FsmVariables.FindFsmTexture("1").Value, marks.transform.Find("2").GetComponent<Renderer>().material.mainTexture);
	}

	[Fact]
	public void GuideBatStartsAtTheMiddleAndKnowsWhereToMeetTheBall()
	{
		Start(true);
		FallowBat bat = FallowBat.instance;
		// Begin enables the guide bat at the touch area's centre coordinate, with the bat scaled
		// like the touch collider.
		Hitter.instance.Begin();
		Assert.True(bat.enabled);
		Vector3 pos;
		Quaternion angle;
		TouchArea.instance.GetCoorAndAngle(Vector2.zero, out pos, out angle);
		Assert.Equal(pos, bat.transform.position);
		Assert.True(bat.GetComponentInChildren<Renderer>().enabled);
		Assert.Equal(TouchArea.instance.batColl.transform.localScale, bat.transform.Find("Bat").localScale);
		Assert.Equal(0f, bat.ballImpactDistance); // no ball yet
		_BallThrow t = Pitch("fastball", 0.5f).ballThrow;
		Engine.Step();
		// The expected distance is the ball's start coordinate minus the ground it covers during
		// the swing's impact time at the hitter's impact speed.
		float impactTime = Batting.instance.GetBattingImpactTime(PlayerData.hitter.GetStat(PlayerData.eStat.impact, "speed"));
		Assert.Equal(t.startCoor - t.secondToMove * impactTime, bat.ballImpactDistance, 4);
		// After the 0.1 s delay has passed, the bat is disabled, hidden, and its distance is reset
		// to 0.
		bat.SetDisable(0.1f);
		Engine.Run(0.15f);
		Assert.False(bat.enabled);
		Assert.False(bat.GetComponentInChildren<Renderer>().enabled);
		Assert.Equal(0f, bat.ballImpactDistance);
	}

	[Fact]
	public void PitchPreviewThrowsTheSelectedSkillAndWaitsOutASpecial()
	{
		Start(false);
		Pitcher.instance.SetSkillName("curve");
		Pitcher.instance.SetSkillWeight(1f);
		BallTrail trail = BallTrail.instance;
		Assert.False(trail.gameObject.activeSelf);
		// The trail object stays inactive until Play, which throws the selected curve at full
		// weight.
		trail.SetTimeScale(2f);
		trail.Play();
		Assert.True(trail.IsActiveTrail);
		_BallThrow t = trail.GetComponentInChildren<_BallThrow>();
		Assert.Same(t, _BallThrow.curBall);
		Assert.Equal("curve", t.actSkill.key);
		// 220 is twice the 110 that TuningTests expects for a full-weight curve, with the trail's
		// time scale set to 2 here.
		Assert.Equal(220f, t.curSpeedKm, 3);
		// The preview ball starts 1.2 above the pitcher.
		Near(Pitcher.instance.transform.position + new Vector3(0f, 1.2f, 0f), trail.transform.position);
		Assert.Equal(trail.trailColor, t.ballCoor.GetComponent<TrailRenderer>().material.color);
		// The preview ball flies its path to the plate and ends there, then the preview replays.
		List<_Ball.eState> seen = new List<_Ball.eState>();
		// The callback collects each ball state so the loop can stop at the end of the throw.
		trail.callbackState += (b, s) => seen.Add(s);
		World.StepUntil(() => seen.Contains(_Ball.eState.throwEnd), 2);
		Assert.False(t.IsThrowActive);
		Assert.True(t.ballCoor.position.z <= 0f);
		// After replayTime has passed, the same throw object is active again.
		Engine.Run(trail.replayTime);
		Assert.True(t.IsThrowActive);
		trail.Stop();
		Assert.False(trail.IsActiveTrail);
		Assert.False(trail.gameObject.activeSelf);

		// A special pitch plays its own object until its FSM names the pitch to show.
		Pitcher.instance.SetSkillName("fireball");
		trail.Play();
		GameObject special = GameObject.Find("/fireball");
		Assert.True(special.GetComponentInChildren<PlayMakerFSM>().enabled);
		// For three frames the special's FSM has named no pitch, so the preview keeps the previous
		// skill.
		Engine.Step(3);
		Assert.Equal("curve", t.actSkill.key); // waiting
		Pitcher.instance.SetThrowSkillName("fork");
		Engine.Step();
		Assert.Equal("fork", t.actSkill.key);
		Assert.True(t.IsThrowActive);
	}

	[Fact]
	public void WaitThrowFixedAndSceneObjectsFollowTheBall()
	{
		Start(true);
		FsmEvent done = new FsmEvent("done"), none = new FsmEvent("none");
		// With no ball yet, the wait sends nullEvent at once.
		WaitThrowFixed start = Run<WaitThrowFixed>(a => { a.finishEvent = done; a.nullEvent = none; a.timeScale = 0.5f; });
		Assert.Equal("none", start.Fsm.LastEvent);
		// With everyFrame set, a later OnUpdate picks up the ball once one exists.
		FB2GetSceneObject scene = Run<FB2GetSceneObject>(a => { a.target = FB2GetSceneObject.eTarget.throwBallObject; a.store = new FsmGameObject("b"); a.everyFrame = true; });
		Assert.Null(scene.store.Value);
		// Both fly targets are empty before a hit.
		foreach (FB2GetSceneObject.eTarget fly in new[] { FB2GetSceneObject.eTarget.flyBall, FB2GetSceneObject.eTarget.flyBallObject })
			Assert.Null(Run<FB2GetSceneObject>(a => { a.target = fly; a.store = new FsmGameObject("f"); }).store.Value); // no ball in flight

		_Ball ball = Pitch("curve", 0.5f);
		// This wait listens for the throwEnd state and finishes through the ball's state callback
		// after the catch, not through OnUpdate.
		WaitThrowFixed end = Run<WaitThrowFixed>(a => { a.state = new[] { (int)_Ball.eState.throwEnd }; a.finishEvent = done; });
		// Once a ball is thrown, the first wait finishes and applies its time scale 0.5, changing
		// fixedDeltaTime with it.
		start.OnUpdate();
		Assert.Equal("done", start.Fsm.LastEvent);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(0.0085f, Time.fixedDeltaTime, 5);
		scene.OnUpdate();
		Assert.Same(ball.ballThrow.ballCoor.gameObject, scene.store.Value);
		Assert.Null(end.Fsm.LastEvent);
		ToTheCatcher(ball);
		Engine.Step();
		Assert.Equal("done", end.Fsm.LastEvent); // through the ball's callback

		// After MakeFly the fly ball exists; after Fly the fly target gives the ball data's shared
		// fly-path object instead.
		ball.MakeFly(new Vector3(0f, 1f, 0.5f), Vector3.forward, new Vector2(-20f, 5f), 120f);
		Assert.Same(ball.ballFly.gameObject, Run<FB2GetSceneObject>(a => { a.target = FB2GetSceneObject.eTarget.flyBall; a.store = new FsmGameObject("f"); }).store.Value);
		ball.Fly();
		Assert.Same(_BallData.instance.ballFlyPathObj, Run<FB2GetSceneObject>(a => { a.target = FB2GetSceneObject.eTarget.flyBallObject; a.store = new FsmGameObject("f"); }).store.Value);
	}

	/// <summary>
	/// Wraps a GameObject so the action targets it instead of the FSM's owner; a null value is
	/// allowed.
	/// </summary>
	static FsmOwnerDefault Owner(GameObject go)
	{
		return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject("o") { Value = go } };
	}

	[Fact]
	public void CamerasRenderBothViewsAndTheScreenShowsThePlayersOne()
	{
		Start(true);
		Camera main = GameCamera.instance.GetComponent<Camera>();
		// At (0, 1.2, -3) with a 40° field of view: the camera is back at this position after
		// rendering both views.
		Assert.Equal(new Vector3(0f, 1.2f, -3f), main.transform.position); // put back after both views
		Assert.Equal(40f, main.fieldOfView);
		GameObject target = GameObject.Find("/CameraTarget");
		Renderer screen = target.transform.Find("Screen").GetComponent<Renderer>();
		Assert.True(DMRenderTarget.instance.IsRenderTarget);
		Texture hitterView = screen.material.mainTexture;
		Assert.Equal(Screen.width, hitterView.width);
		// While a render target is in use, the main camera culls and clears nothing and the screen
		// quad shows the captured view.
		Assert.Equal(0, main.cullingMask);
		Assert.Equal(CameraClearFlags.Nothing, main.clearFlags);
		// An orthographic size is half the view height. With the quad Screen.height / 100 units
		// tall, a size of Screen.height / 200 fits it exactly: a 1080-pixel screen gives a
		// 10.8-unit quad and size 5.4.
		Assert.Equal(Screen.height / 200f, target.GetComponent<Camera>().orthographicSize);
		Assert.Equal(new Vector3(Screen.width / 100f, Screen.height / 100f, 0f), screen.transform.localScale);
		// Turning isHitter off and capturing again gives the screen a different texture.
		Tables.rootJson["game"]["isHitter"].AsBool = false;
		GameCamera.instance.SetRenderTexture();
		Assert.NotSame(hitterView, screen.material.mainTexture);

		// Dropping the target texture restores a Land-only culling mask and hides the screen.
		DMRenderTarget.instance.DistroyTargetTexture();
		Assert.Equal(1 << LayerMask.NameToLayer("Land"), main.cullingMask);
		Assert.False(screen.gameObject.activeSelf);
		DMRenderTarget.instance.SetTargetTexture(); // a capture two frames later
		Engine.Step();
		Assert.False(screen.gameObject.activeSelf);
		Engine.Step();
		Assert.True(screen.gameObject.activeSelf);
		// After the capture, DMRenderTarget disables itself.
		Assert.False(DMRenderTarget.instance.enabled);

		// The hitter camera is stored in the FSM variable named by the argument.
		GameCamera.instance.GetHitterCamera("hitterCamera");
		Assert.Same(GameObject.Find("/CameraHitter"), GameCamera.instance.GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("hitterCamera").Value);
		main.fieldOfView = 33f;
		// The main camera's field of view is copied to its GameCamera child.
		GameCamera.instance.SetCloneTransform(true);
		Assert.Equal(33f, main.transform.Find("GameCamera").GetComponent<Camera>().fieldOfView);
		Renderer rnr = TouchArea.instance.ballTM.GetComponent<Renderer>();
		rnr.sharedMaterial = new Material(Shader.Find("Old")) { mainTexture = hitterView };
		// The material is swapped for the Toon/Ball shader while keeping its texture.
		DMRender.instance.SetKeyMaterial(rnr, "ball");
		Assert.Equal("Toon/Ball", rnr.sharedMaterial.shader.name);
		Assert.Same(hitterView, rnr.sharedMaterial.mainTexture);
	}

	[Fact]
	public void CameraTrailAndParticleActions()
	{
		Start(true);
		GameObject hitterCam = GameObject.Find("/CameraHitter"), pitcherCam = GameObject.Find("/CameraPitcher");
		Run<SetCameraCullingMaskFromValue>(a => { a.gameObject = Owner(hitterCam); a.cullingMask = 5; });
		Assert.Equal(5, Run<GetCameraCullingMask>(a => { a.gameObject = Owner(hitterCam); a.store = new FsmInt("m"); }).store.Value);
		GameObject from = new GameObject("from"), to = new GameObject("to");
		from.transform.position = new Vector3(0f, 1f, 5f);
		to.transform.position = new Vector3(0.5f, 1.5f, 5f);
		Vector3 d = Run<GetDistanceFromCameras>(a => { a.fromCamera = Owner(hitterCam); a.fromObject = new FsmGameObject("a") { Value = from }; a.toCamera = Owner(hitterCam); a.toObject = new FsmGameObject("b") { Value = to }; a.store = new FsmVector3("d"); }).store.Value;
		Near(new Vector3(0.5f, 0.5f, 0f), d);
		// The point is projected to the hitter camera's viewport, its depth is replaced by 10, and
		// it is mapped back to the world through the pitcher camera. The check reprojects it to
		// confirm the same x and y at depth 10.
		WorldToViewportToWorld map = Run<WorldToViewportToWorld>(a =>
		{
			a.cameraToViewport = Owner(hitterCam); a.cameraToWrold = Owner(pitcherCam); a.value = new Vector3(0.3f, 1f, 4f);
			a.setViewPortZ = 10f; a.setZ = new FsmFloat { UseVariable = true }; a.store = new FsmVector3("p");
		});
		Vector3 seen = hitterCam.GetComponent<Camera>().WorldToViewportPoint(new Vector3(0.3f, 1f, 4f));
		Near(new Vector3(seen.x, seen.y, 10f), pitcherCam.GetComponent<Camera>().WorldToViewportPoint(map.store.Value));

		GameObject trail = new GameObject("trail");
		trail.AddComponent<TrailRenderer>().sharedMaterial = new Material(Shader.Find("Trail"));
		Run<SetTrailTime>(a => { a.gameObject = Owner(trail); a.time = 0.7f; });
		Assert.Equal(0.7f, Run<GetTrailTime>(a => { a.gameObject = Owner(trail); a.store = new FsmFloat("t"); }).store.Value);
		Run<SetTrailColor>(a => { a.gameObject = Owner(trail); a.color = new Color(1f, 0f, 0f, 1f); });
		Assert.Equal(new Color(1f, 0f, 0f, 1f), trail.GetComponent<TrailRenderer>().material.color);
		Run<SetTrailEnable>(a => { a.gameObject = Owner(trail); a.enable = false; });
		Assert.False(trail.GetComponent<TrailRenderer>().enabled);
		// Even with everyFrame set, these actions finish at once when there is no TrailRenderer or
		// no object.
		Assert.True(Run<SetTrailTime>(a => { a.gameObject = Owner(new GameObject("bare")); a.everyFrame = true; }).Finished); // no renderer
		Assert.True(Run<SetTrailColor>(a => { a.gameObject = Owner(null); a.everyFrame = true; }).Finished); // no object
		GameObject fx = new GameObject("fx");
		fx.AddComponent<ParticleSystem>();
		Run<SetParticleSystem>(a => { a.gameObject = Owner(fx); a.loop = false; });
		// The loop value read back overwrites the true set beforehand, and the duration is the
		// particle system's own.
		GetParticleSystem get = Run<GetParticleSystem>(a => { a.gameObject = Owner(fx); a.loop = new FsmBool("l") { Value = true }; a.duration = new FsmFloat("d"); });
		Assert.False(get.loop.Value);
		Assert.Equal(fx.GetComponent<ParticleSystem>().duration, get.duration.Value);

		// FallowPosition: along curve A towards target A, back to the start at the end.
		GameObject mover = new GameObject("mover");
		// Curve A rises linearly from 0 to 1, curve B is held at 1, and the weight is held at
		// 0.25.
		FallowPosition follow = Run<FallowPosition>(a =>
		{
			a.gameObject = Owner(mover); a.from = new FsmVector3("f"); a.targetA = new Vector3(2f, 0f, 0f); a.targetB = new Vector3(0f, 4f, 0f);
			a.animCurveA = new FsmAnimationCurve { curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)) };
			a.animCurveB = new FsmAnimationCurve { curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)) };
			a.animWeight = new FsmAnimationCurve { curve = new AnimationCurve(new Keyframe(0f, 0.25f), new Keyframe(1f, 0.25f)) };
			a.finishEvent = new FsmEvent("arrived");
		});
		for (int i = 0; i < 30; i++)
		{
			Engine.Step();
			follow.OnUpdate();
		}
		// (1, 0, 0) is half of targetA, so 30 frames bring curve A halfway. The next 31 frames
		// pass its end, and the object is put back at the start.
		Near(new Vector3(0.75f, 1f, 0f), mover.transform.position); // (1, 0, 0) * 0.75 + (0, 4, 0) * 0.25
		for (int i = 0; i < 31; i++)
		{
			Engine.Step();
			follow.OnUpdate();
		}
		Assert.Equal(Vector3.zero, mover.transform.position);
		Assert.Equal("arrived", follow.Fsm.LastEvent);
	}

	[Fact]
	public void TuningScreensDriveThePitchAndTheSwing()
	{
		Start(false);
		GameObject tools = new GameObject("tools");
		// The tools are added while inactive, so they start up only once all fields are set.
		tools.SetActive(false);
		PlayMakerFSM fsm = tools.AddComponent<PlayMakerFSM>();
		PlayEditor play = tools.AddComponent<PlayEditor>();
		HitterEditor hitting = tools.AddComponent<HitterEditor>();
		PitcherEditor pitching = tools.AddComponent<PitcherEditor>();
		tools.AddComponent<Custumer>();
		test log = tools.AddComponent<test>();
		hitting.enabled = false;
		tools.SetActive(true);
		Engine.Step(2);
		Assert.Equal("Error", fsm.Fsm.LastEvent);
		log.TestLog();
		Assert.False(log.enabled);
		// A GUI pass with no button pressed must log no exception.
		tools.SendMessage("OnGUI"); // no button is pressed
		Assert.DoesNotContain(Log, l => l.Contains("Exception"));

		// The pitching screen: a touch in the lower right quarter aims and throws.
		Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.25f, 0f);
		Engine.MouseButton(0, true);
		Engine.Step();
		Assert.True(TouchArea.instance.enabled);
		// A drag followed by a release aims and throws; the strike-zone target then matches the
		// ball marker.
		Input.mousePosition += new Vector3(-20f, 30f, 0f);
		Engine.MouseButton(0, false);
		Engine.Step();
		Assert.Equal(TouchArea.instance.ballTM.position, StrikeZone.instance.targetObj.position);
		Assert.False(pitching.enabled);
		Assert.Equal("GAME / PITCHING", Fsm(Pitcher.instance, "Pitching").Fsm.LastEvent);
		Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		Release();
		Assert.Equal("slider", _Ball.curBall.ballThrow.actSkill.key);
		ToTheCatcher(_Ball.curBall);
		Assert.False(pitching.enabled); // the catcher waits for the hitter
		// A whiff lets the throw finish; three frames later the pitching screen is back and no
		// ball is left.
		Hitter.instance.Hitting(Hitter.eState.Whiff, new Hitter.Swing());
		Engine.Step(3);
		Assert.True(pitching.enabled); // after the throw ends
		Assert.Null(_Ball.curBall);

		// The hitting screen: a touch swings the bat with the set speed.
		pitching.enabled = false;
		hitting.enabled = true;
		Engine.Step();
		// Turning on the hitting screen shows the strike zone. A tap then swings at the screen's
		// battingSpeed and enables the impact component.
		Assert.True(StrikeZone.instance.gameObject.activeSelf);
		Engine.MouseButton(0, true);
		Engine.Step();
		Engine.MouseButton(0, false);
		Engine.Step();
		Animator bat = Hitter.instance.character.GetComponent<Animator>();
		Assert.True(bat.GetBool("Batting"));
		Assert.Equal(hitting.battingSpeed, bat.speed);
		Assert.True(Hitter.instance.character.GetComponent<CharacterImpact>().enabled);

		// What the list buttons call: a new character keeps the bat, a new bat replaces it.
		Hitter.instance.ChangeCharacter("h01");
		Engine.Step();
		Character changed = Hitter.instance.character;
		Assert.Equal("h01", changed.chaID);
		Assert.Equal("bat02", changed.batID);
		// The new character's bat collider becomes Impact's bat capsule.
		Assert.Same(changed.batCollider, Impact.instance.batCapsule);
		changed.ChangeBat("bat01");
		Engine.Step();
		Assert.Equal("bat01", changed.GetEquip(Character.eEquip.bat).name);
		// The new bat replaces the old one, leaving a single object under the bat pivot.
		Assert.Equal(1, changed.GetPivot(Character.eEquip.bat).childCount);
	}
}
