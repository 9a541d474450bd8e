// The start's step for the match: the match scene comes up as the game loads it (DMResource.LoadScene;
// its roots are Resources/Scenes/Game, as the scene's file would hold them), a match against the AI
// is set up as the scene's FSMs would, and two pitches are played by the player's touch calls,
// printing what the game shows. The Animators have no state machine: where a step needs a state
// that the controller would enter, the host enters it with Animator.Play (standing for the engine);
// where the effect FSM would launch a hit ball, the host does (FlyHit).
using System;
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// What the match scene's FSMs do before the first pitch: the game and play records, the role,
	/// the players, the catcher, the scene, the cameras, the skill menu and the Animators' default
	/// states. With ai, the opponent's messages go to the AI.
	/// </summary>
	public static void SetupMatch(bool isHitter, bool ai)
	{
		Tables.rootJson["game"] = new JSONClass();
		Tables.rootJson["league"]["pro"] = "false";
		Tables.rootJson["play"]["user"]["athlete"] = NetData.instance.playerData.athilte;
		Tables.rootJson["play"]["enemy"]["athlete"] = NetData.instance.enemyData.athilte;
		WaitScene.instance.SetIsHitter(isHitter);
		PlayerData pitcher = isHitter ? NetData.instance.enemyData : NetData.instance.playerData;
		Tables.rootJson["game"]["isLeftBall"].AsBool = pitcher.GetTableCha()["hand"].Value == "left";
		if (ai)
			FB2Native.native.GetComponent<FB2Native>().SetP2PSendAI();
		GameScene.instance.InitPlayer(isHitter);

		GameObject catcher = NetData.instance.playerData.catcher;
		DMTransform.SetChild(Catching.instance.transform, catcher.transform, Vector3.zero, Quaternion.identity);
		catcher.GetComponent<Catcher>().SetCatchingController();
		Catching.instance.SetCurATQ(catcher);

		GameScene.instance.InitScene();
		StrikeZone.instance.gameObject.SetActive(true);
		GameCamera.instance.MakeRenderTexture();
		GameCamera.instance.SetRenderTexture();
		foreach (UIToggle toggle in UIGame.instance.skillPivot.GetComponentsInChildren<UIToggle>())
			EventDelegate.Add(toggle.onChange, UIGame.instance.SelectSkill, false);
		UIGame.instance.InitGame();

		PlayState(Hitter.instance, "Hitter.BattingIdle");
		PlayState(Pitcher.instance, "Pitcher.PitchingIdle");
		catcher.GetComponent<Animator>().Play("Catching.idle");
		Engine.Step();
	}

	/// <summary>The host's stand-in for the controller's state machine entering a state.</summary>
	public static void PlayState(Athlete athlete, string state)
	{
		athlete.GetComponentInChildren<Animator>().Play(state);
	}

	static partial void Match(string[] args)
	{
		DMResource.instance.LoadScene("Game");
		Engine.Step(2);
		SetupMatch(false, true);
		List<JSONNode> sent = new List<JSONNode>();
		DMDelagate.CallbackJson toAi = FB2Native.SendP2P;
		FB2Native.SendP2P = json => { sent.Add(DMGooglePlay.p2pDecryption(json["p2p"])); toAi(json); };
		Player player = Player.instance;
		Console.WriteLine("match: you pitch with " + Pitcher.instance.character.chaID + ", the AI bats with " + Hitter.instance.character.chaID
			+ " (" + Hitter.instance.character.batID + "); the AI answered ppInitPlayer: isEnemyInit " + Tables.rootJson["game"]["isEnemyInit"].Value);
		player.StartGame();
		player.ReadySend();
		Engine.Step(2);
		Console.WriteLine("ready: readyIdle " + Tables.rootJson["game"]["readyIdle"].Value + ", skill menu " + string.Join(",", ShownSkills())
			+ ", selected " + Pitcher.instance.GetSkillName());

		// Pitch 1: the player pitches: a tap on the menu's last skill button, then press, drag, hold and release.
		UICamera.Notify(UIGame.instance.skillPivot.Find(ShownSkills().Last()).gameObject, "OnClick", null);
		Console.WriteLine("pitch 1: skill " + Pitcher.instance.GetSkillName() + " (weight " + Pitcher.instance.GetSkillWeight().ToString("0.###")
			+ "), pitch preview playing " + BallTrail.instance.IsActiveTrail);
		Input.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		UIGame.instance.TouchPress();
		Input.mousePosition = new Vector3(Screen.width * 0.51f, Screen.height * 0.55f, 0f);
		Engine.Run(0.6f);
		PlayState(Pitcher.instance, "Pitcher.Ready");
		UIGame.instance.TouchRelease();
		Engine.Step();
		Console.WriteLine("  aimed at " + StrikeZone.instance.targetObj.position + ": " + StrikeOrBall() + ", timing gauge "
			+ PitchingFsm().FsmVariables.FindFsmFloat("setTimingGauge").Value.ToString("0.##") + ", Pitching FSM got " + PitchingFsm().Fsm.LastEvent);
		// The "Pitching" FSM judges the timing and calls SendThrowBall.
		player.SendThrowBall(JSONNode.Parse("{\"judgment\":\"good\",\"force\":\"0.8\",\"impactDiameter\":\"0.2\",\"random\":\"0.05\",\"weight\":\"1\"}"));
		Console.WriteLine("  sent " + sent[sent.Count - 1]["method"].Value + ": timing " + Tables.rootJson["game"]["timing"].Value + ", ball spot "
			+ StrikeZone.instance.targetObj.position + " (" + StrikeOrBall() + "), the AI is batting: isAI " + Tables.rootJson["game"]["isAI"].Value);
		Engine.Run(0.55f);
		_Ball ball = Pitch();
		List<_Ball.eState> states = Follow(ball);
		Vector3? crossed = ToThePlate(ball);
		Console.WriteLine("  the ball " + (crossed.HasValue ? "crosses the plate at " + F(crossed.Value, 2) : "does not reach the plate")
			+ " (aimed at " + F(StrikeZone.instance.targetObj.position, 2) + "); the AI's swing: " + Hitter.instance.GetState());
		if (Hitter.instance.GetState() == Hitter.eState.Hit)
			FlyHit(ball, states, player, sent);
		else
		{
			Engine.Run(0.2f);
			Console.WriteLine("  the catcher holds it: " + Catching.instance.IsCatching + ", its FSM got " + Catching.instance.GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		}
		EndPitch();

		// The other half: the scene's FSM swaps the sides (FB2HitterPitcherSwitch); the AI pitches.
		RunAction(new HutongGames.PlayMaker.Actions.FB2HitterPitcherSwitch());
		player = Player.instance;
		PlayState(Hitter.instance, "Hitter.BattingIdle");
		PlayState(Pitcher.instance, "Pitcher.PitchingIdle");
		player.StartGame();
		player.ReadySend();
		Engine.Step();
		PlayState(Pitcher.instance, "Pitcher.Ready");
		Engine.Run(1.2f);
		Console.WriteLine("pitch 2: you bat; the AI pitches " + Pitcher.instance.GetSkillName() + " (weight " + Pitcher.instance.GetSkillWeight().ToString("0.##")
			+ ") at " + StrikeZone.instance.targetObj.position + ": " + StrikeOrBall());
		Input.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		UIGame.instance.TouchPress();
		UIGame.instance.TouchRelease();
		Engine.Step();
		Console.WriteLine("  a swing before the pitch: " + Hitter.instance.GetState() + " (no ball in flight), EffectImpact got "
			+ PlayMakerFSM.FindFsmOnGameObject(Hitter.instance.gameObject, "EffectImpact").Fsm.LastEvent);
		ball = Pitch();
		states = Follow(ball);
		// The player's bat, aimed on the ball (the game's own aim, without its spread), and the swing timed on the pitch.
		TouchArea.instance.BatToTarget(ball.ballThrow, 0f);
		UIGame.instance.TouchPress();
		Console.Write("  the guide bat follows the ball: " + FallowBat.instance.enabled);
		TimedSwing(ball);
		JSONNode batting = sent[sent.Count - 1];
		Console.WriteLine("; your swing: " + (Hitter.eState)batting["state"].AsInt + " at bat point " + F(DMData.Json2Vector3(batting["hitPoint"].AsArray), 2)
			+ ", normal " + F(DMData.Json2Vector3(batting["hitNormal"].AsArray), 2) + ", timing ratio " + batting["ratioY"].AsFloat.ToString("0.##")
			+ ", sent " + batting["method"].Value + ", EffectImpact judgment " + PlayMakerFSM.FindFsmOnGameObject(Hitter.instance.gameObject, "EffectImpact").FsmVariables.GetFsmString("judgment").Value);
		if ((Hitter.eState)batting["state"].AsInt == Hitter.eState.Hit)
			FlyHit(ball, states, player, sent);
		EndPitch();
	}

	/// <summary>The windup (the host enters "Pitcher.Pitching" as the state machine would); the pitching clip releases the ball.</summary>
	static _Ball Pitch()
	{
		PlayState(Pitcher.instance, "Pitcher.Pitching");
		int frames = 0;
		for (; !Pitching.instance.enabled; frames++)
			Engine.Step();
		_Ball ball = _Ball.curBall;
		Console.Write("  windup: " + ball.ballThrow.actSkill.key + " at " + ball.ballThrow.curSpeedKm.ToString("0") + " km/h, catcher Ready "
			+ Catching.instance.GetComponentInChildren<Animator>().GetBool("Ready"));
		for (; Pitching.instance.enabled && frames < 600; frames++)
			Engine.Step();
		Console.WriteLine("; released " + (frames / 60f).ToString("0.00") + " s into the pitching clip: throw active " + ball.ballThrow.IsThrowActive);
		return ball;
	}

	/// <summary>The ball's states as they come (what the scene's FSMs wait on).</summary>
	static List<_Ball.eState> Follow(_Ball ball)
	{
		List<_Ball.eState> states = new List<_Ball.eState>();
		ball.callbackState += (b, state) => states.Add(state);
		return states;
	}

	/// <summary>Frames until the thrown ball crosses the plate: where it crossed, between the frames before and after.</summary>
	static Vector3? ToThePlate(_Ball ball)
	{
		_BallThrow thrown = ball.ballThrow;
		float plate = thrown.targetPosition.z;
		Vector3 last = thrown.ballCoorPivot.position;
		while (thrown && thrown.IsAnimation)
		{
			Engine.Step();
			Vector3 now = thrown.ballCoorPivot.position;
			if (now.z <= plate)
				return Vector3.Lerp(last, now, (last.z - plate) / (last.z - now.z));
			last = now;
		}
		return null;
	}

	/// <summary>
	/// The player's swing timed on the pitch: each frame the game's own look-ahead (where the ball
	/// will be after the swing's impact time) is read, and the touch is released in the frame
	/// before its next step comes into the strike zone's depth.
	/// </summary>
	public static void TimedSwing(_Ball ball)
	{
		_BallThrow thrown = ball.ballThrow;
		float impactTime = Batting.instance.GetBattingImpactTime(PlayerData.hitter.GetStat(PlayerData.eStat.impact, "speed"));
		BoxCollider zone = (BoxCollider)StrikeZone.instance.GetComponent<Collider>();
		float front = zone.transform.position.z + zone.size.z * 0.5f;
		float last = float.NaN, ahead = float.NaN;
		while (thrown && thrown.IsAnimation)
		{
			thrown.StartCoroutine(thrown.CaclImpactBallPosition(impactTime, at => ahead = at.z));
			Engine.Step();
			if (ahead < front || (!float.IsNaN(last) && ahead - (last - ahead) <= front))
				break;
			last = ahead;
		}
		UIGame.instance.TouchRelease();
		Engine.Step(3);
	}

	/// <summary>
	/// What the effect FSM does with a hit, played by the host: after the impact time the ball is
	/// put at the hit point and launched along the bat's normal, 25 degrees up at 110 km/h
	/// (Hitter.ImpactFlyBall, _Ball.Fly); it rises, falls, lands and stops by the physics step, and
	/// where it first landed is judged (FB2GroundJudgment on the replayed ball) and sent.
	/// </summary>
	static void FlyHit(_Ball ball, List<_Ball.eState> states, Player player, List<JSONNode> sent)
	{
		PlayMakerFSM effect = PlayMakerFSM.FindFsmOnGameObject(Hitter.instance.gameObject, "EffectImpact");
		Vector3 at = effect.FsmVariables.FindFsmVector3("callHitBallPosition").Value;
		Vector3 normal = effect.FsmVariables.FindFsmVector3("callHitCollNormal").Value;
		Engine.Run(Hitter.instance.GetImpactTime());
		ball.SetHitBallPosition(at);
		JSONNode launch = JSONNode.Parse("{\"impactAngleX\":\"-25\",\"impactAngleY\":\"0\",\"impactPower\":\"110\"}");
		launch["ballPosition"] = DMData.Vector3toJson(at);
		launch["ballDirection"] = DMData.Vector3toJson(normal);
		Hitter.instance.ImpactFlyBall(launch);
		ball.Fly();
		string judgment = null;
		Vector3 landed = Vector3.zero;
		int frames = 0;
		ball.callbackState += (b, state) =>
		{
			if (state != _Ball.eState.hitLandFirst)
				return;
			landed = ball.ballFly.pathWay[ball.ballFly.pathHitFirst].coor;
			HutongGames.PlayMaker.Actions.FB2GroundJudgment judge = new HutongGames.PlayMaker.Actions.FB2GroundJudgment();
			RunAction(judge, _BallFly.curBallTM.gameObject, a => { a.gameObject = new HutongGames.PlayMaker.FsmOwnerDefault(); a.store = new HutongGames.PlayMaker.FsmString("j"); });
			judgment = judge.store.Value;
		};
		for (; !states.Contains(_Ball.eState.flyEnd) && frames < 1800; frames++)
			Engine.Step();
		Console.WriteLine("  the hit ball (launched by the host as the effect FSM would: along the bat's normal, 25 degrees up, 110 km/h) leaves at "
			+ DMData.Json2Vector3(launch["result"]["velocity"].AsArray).magnitude.ToString("0.0") + " m/s, "
			+ string.Join(", ", states.Where(s => s == _Ball.eState.flyFalldownFirst || s == _Ball.eState.hitLandFirst || s == _Ball.eState.flyEnd))
			+ "; it lands at " + F(landed, 1) + " and stops " + (frames / 60f).ToString("0.0") + " s after the hit");
		player.SendJudgment(judgment);
		Console.WriteLine("  judgment of where it landed: " + judgment + " (sent " + sent[sent.Count - 1]["method"].Value + ")");
	}

	static void EndPitch()
	{
		PlayState(Pitcher.instance, "Pitcher.PitchingIdle");
		_BallData.instance.DestroyAllBalls();
		Engine.Step();
	}

	static string F(Vector3 v, int decimals)
	{
		string f = "F" + decimals;
		return "(" + v.x.ToString(f) + ", " + v.y.ToString(f) + ", " + v.z.ToString(f) + ")";
	}

	static string StrikeOrBall()
	{
		return StrikeZone.instance.IsTargetStrike() ? "strike" : "ball";
	}

	/// <summary>Runs an action as an FSM state on the owner (a new object when none is given).</summary>
	static void RunAction<T>(T action, GameObject owner = null, Action<T> set = null) where T : HutongGames.PlayMaker.FsmStateAction
	{
		PlayMakerFSM fsm = (owner ?? new GameObject("fsm")).AddComponent<PlayMakerFSM>();
		action.Fsm = fsm.Fsm;
		action.Reset();
		if (set != null)
			set(action);
		action.OnEnter();
	}

	static List<string> ShownSkills()
	{
		List<string> names = new List<string>();
		foreach (Transform button in UIGame.instance.skillPivot.Children())
			if (button.gameObject.activeSelf)
				names.Add(button.name);
		return names;
	}

	static PlayMakerFSM PitchingFsm()
	{
		return PlayMakerFSM.FindFsmOnGameObject(Pitcher.instance.gameObject, "Pitching");
	}

	static List<Transform> Children(this Transform t)
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in t)
			list.Add(child);
		return list;
	}
}
