// The start's step for the match: the match scene comes up as the game loads it (DMResource.LoadScene;
// its roots are Resources/Scenes/Game, as the scene's file would hold them), a match against the AI is set up as the scene's FSMs
// would, and a few pitches are played by the player's touch calls, printing what the game shows.
// Animation and physics are plain: where a step needs an Animator state that the controller's
// state machine would enter, the host enters it with Animator.Play (standing for the engine).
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

	/// <summary>
	/// The release: what Pitching.FixedUpdate does when the pitching clip's time reaches
	/// throwTime. A blank controller has no clip, so the host stands in for it here.
	/// </summary>
	public static void ReleasePitch()
	{
		Pitching pitching = Pitching.instance;
		pitching.enabled = false;
		pitching.callback(Pitcher.eState.BallThrow, pitching.ball);
		pitching.StartCoroutine("EndCheck");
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
		Pitch();
		Engine.Step(3);
		Console.WriteLine("  the AI's swing: " + Hitter.instance.GetState() + " (its look-ahead finds the ball's path already over)");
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
		Pitch();
		UIGame.instance.TouchPress();
		UIGame.instance.TouchRelease();
		Engine.Step(3);
		JSONNode batting = sent[sent.Count - 1];
		Console.WriteLine("  your swing: " + (Hitter.eState)batting["state"].AsInt + ", timing ratio " + batting["ratioY"].Value + " (the ball is predicted past), sent "
			+ batting["method"].Value + ", EffectImpact judgment " + PlayMakerFSM.FindFsmOnGameObject(Hitter.instance.gameObject, "EffectImpact").FsmVariables.GetFsmString("judgment").Value);
		EndPitch();

		// Where a landed ball is judged (FB2GroundJudgment on the ball), and the judgment sent.
		foreach (Vector3 spot in new[] { new Vector3(-20f, 0f, 15f), new Vector3(5f, 0f, 40f), new Vector3(0f, 0f, 70f) })
		{
			GameObject marker = new GameObject("landing");
			marker.transform.position = spot;
			HutongGames.PlayMaker.Actions.FB2GroundJudgment judge = new HutongGames.PlayMaker.Actions.FB2GroundJudgment();
			RunAction(judge, marker, a => { a.gameObject = new HutongGames.PlayMaker.FsmOwnerDefault(); a.store = new HutongGames.PlayMaker.FsmString("j"); });
			player.SendJudgment(judge.store.Value);
			Console.WriteLine("judgment of a ball landing at " + spot + ": " + judge.store.Value + " (sent " + sent[sent.Count - 1]["method"].Value + ")");
		}
		Console.WriteLine("(a hit ball does not fly here: nothing moves a Rigidbody, so no ball lands by itself)");
	}

	/// <summary>The windup (the host enters "Pitcher.Pitching" as the state machine would) and the release.</summary>
	static void Pitch()
	{
		PlayState(Pitcher.instance, "Pitcher.Pitching");
		while (!Pitching.instance.enabled)
			Engine.Step();
		_Ball ball = _Ball.curBall;
		Console.Write("  windup: " + ball.ballThrow.actSkill.key + " at " + ball.ballThrow.curSpeedKm.ToString("0") + " km/h, catcher Ready "
			+ Catching.instance.GetComponentInChildren<Animator>().GetBool("Ready"));
		ReleasePitch();
		Console.WriteLine("; released (by the host, for the pitching clip): throw active " + ball.ballThrow.IsThrowActive
			+ ", its 0 s placeholder path ends at the next physics step");
	}

	static void EndPitch()
	{
		PlayState(Pitcher.instance, "Pitcher.PitchingIdle");
		_BallData.instance.DestroyAllBalls();
		Engine.Step();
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
