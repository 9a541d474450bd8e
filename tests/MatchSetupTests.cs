using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>
/// The match scene (Resources/Scenes/Game, built as the example builds it) with the tables and the
/// two profiles, set up as the scene's FSMs would; what the Player sends over P2P is recorded.
/// </summary>
static class MatchWorld
{
	public static readonly List<JSONNode> Sent = new List<JSONNode>();
	public static readonly List<string> Log = new List<string>();

	static MatchWorld()
	{
		Engine.Logged += line => Log.Add(line);
	}

	/// <summary>Tables and profiles only (no scene).</summary>
	public static void Tables(Action<JSONNode> profile = null)
	{
		World.Fresh();
		global::Tables.rootJson["platform"]["language"] = "en";
		global::Tables.rootJson["platform"]["market"] = "google";
		string server = Path.Combine(AppContext.BaseDirectory, "GameServer");
		global::Tables.rootJson["user"] = JSONNode.Parse(File.ReadAllText(Path.Combine(server, "user.json")));
		global::Tables.rootJson["enemy"] = JSONNode.Parse(File.ReadAllText(Path.Combine(server, "enemy.json")));
		if (profile != null)
			profile(global::Tables.rootJson["user"]);
		Assert.NotNull(global::Tables.instance.chaJson);
		Sent.Clear();
		Log.Clear();
		FB2Native.InitNative();
		FB2Native.SendP2P = json => Sent.Add(DMGooglePlay.p2pDecryption(json["p2p"]));
	}

	public static void Start(bool isHitter, Action<JSONNode> profile = null)
	{
		Tables(profile);
		Program.BuildMatchScene();
		Program.SetupMatch(isHitter, false);
	}

	/// <summary>The methods sent so far.</summary>
	public static string Methods
	{
		get { return string.Join(",", Sent.Select(j => j["method"].Value)); }
	}

	/// <summary>A message from the opponent, as the P2P hub delivers it.</summary>
	public static void Recv(string method, string fields = "")
	{
		DMGooglePlay.instance.GooRecvP2P(JSONNode.Parse("{\"code\":\"Player\",\"method\":\"" + method + "\"" + fields + "}"));
	}

	public static void Play(Athlete athlete, string state, float time = 0f)
	{
		athlete.GetComponentInChildren<Animator>().Play(state, 0, time);
	}

	public static PlayMakerFSM Fsm(Component c, string name)
	{
		return PlayMakerFSM.FindFsmOnGameObject(c.gameObject, name);
	}

	/// <summary>Runs an action as a state of an FSM on owner (a new object when null).</summary>
	public static T Run<T>(Action<T> set, GameObject owner = null) where T : FsmStateAction, new()
	{
		T a = new T();
		a.Fsm = (owner ?? new GameObject("fsm")).AddComponent<PlayMakerFSM>().Fsm;
		a.Reset();
		set(a);
		a.OnEnter();
		return a;
	}

	/// <summary>
	/// Pitching.ThrowBall with the pitcher's windup (the host enters the Animator's "Pitcher.Pitching"
	/// state, as its state machine would); the windup throws the skill. With start, the ball leaves
	/// from there (_Ball.SetForceStartCoor).
	/// </summary>
	public static _Ball Pitch(string skill, float weight, Vector3? start = null)
	{
		_Ball ball = null;
		Pitching.instance.ThrowBall(skill, (state, b) =>
		{
			if (state == Pitcher.eState.Windup)
			{
				ball = b;
				b.Throw(skill, weight);
				if (start.HasValue)
					b.SetForceStartCoor(start.Value);
			}
			if (state == Pitcher.eState.BallThrow)
				b.ballThrow.Throw(b.transform, Pitching.instance.ballEquip, 1f);
		});
		Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		Release();
		return ball;
	}

	/// <summary>
	/// What Pitching.FixedUpdate does when the pitching clip reaches throwTime, which a blank
	/// controller's clip never does: the release.
	/// </summary>
	public static void Release()
	{
		Pitching p = Pitching.instance;
		p.enabled = false;
		p.callback(Pitcher.eState.BallThrow, p.ball);
		p.StartCoroutine("EndCheck");
	}
}

public class MatchSetupTests
{
	[Fact]
	public void RoleAndSetupPutThePlayerOnItsSideAndBuildTheField()
	{
		MatchWorld.Start(true);
		Assert.True(Tables.rootJson["game"]["isHitter"].AsBool);
		Assert.False(Tables.rootJson["game"]["isPitcher"].AsBool);
		Assert.Same(Hitter.instance.GetComponent<Player>(), Player.instance);
		Assert.Same(Pitcher.instance, Player.instance.enemy);
		Assert.Null(Pitcher.instance.GetComponent<Player>());
		Assert.Equal("h00", Hitter.instance.character.chaID);
		Assert.Equal("h01", Pitcher.instance.character.chaID);
		Assert.False(NetData.instance.enemyData.catcher.activeSelf);
		Assert.True(Player.instance.athlete.controlZone.gameObject.activeSelf);
		Assert.Same(Player.instance.athlete.controlZone.GetComponent<TouchArea>(), TouchArea.instance);
		Assert.Equal("ppInitPlayer", MatchWorld.Methods);
		// The markers are hidden once their planes are taken; the scene light was copied and removed.
		Transform ground = GameObject.Find("/Ground").transform;
		Assert.False(ground.Find("FoulLineLeft").gameObject.activeSelf);
		Assert.False(ground.Find("FoulCycle").gameObject.activeSelf);
		Assert.Null(GameObject.Find("/MainLight"));
		Assert.Equal(1.2f, GameLight.instance.GetComponent<Light>().intensity);
		Assert.Same(GameLight.instance.transform, DMLight.shadowTM);
		Assert.Equal("homerun", GameScene.instance.CaclJudgment(new Vector3(0, 0, 70)));
		Assert.False(_BallData.instance.ballFlyObj.activeSelf);
		Assert.EndsWith("(Clone)", _BallData.instance.ballFlyObj.name);
	}
}
