using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>The local player's side of the P2P channel: what the opponent (the AI) sends back.</summary>
public class PPProbe : MonoBehaviour
{
	public List<JSONNode> got = new List<JSONNode>();
	void ppInitPlayer(JSONNode json) { got.Add(json); }
	void ppReadyPlayer(JSONNode json) { got.Add(json); }
	void ppStartTimer(JSONNode json) { got.Add(json); }
	void ppPitching(JSONNode json) { got.Add(json); }
	void ppBatting(JSONNode json) { got.Add(json); }
	void ppJudgment(JSONNode json) { got.Add(json); }

	public string Methods()
	{
		return string.Join(",", got.Select(j => j["method"].Value));
	}
}

public class AiTests
{
	const string Enemy = "{\"id\":\"cpu\",\"athlete\":\"0\",\"characters\":{\"0\":{\"id\":\"h01\",\"bat\":\"0\",\"stat\":[\"0\",\"0\",\"0\",\"0\"],\"skills\":{\"fork\":\"3\"}}},"
		+ "\"bats\":{\"0\":{\"id\":\"bat02\"}},\"catchers\":{\"0\":{\"id\":\"c01\"}},\"catcher\":\"0\"}";

	/// <summary>The DMNative prefab, the packaged tables, the enemy's profile and a strike zone 0.5 x 0.6 at (0, 1, 0).</summary>
	static StrikeZone Match()
	{
		Dev.Native();
		Tables.rootJson["enemy"] = JSON.Parse(Enemy);
		Assert.NotNull(Tables.instance.chaJson["h01"]);
		GameObject zone = new GameObject("StrikeZone");
		zone.transform.position = new Vector3(0f, 1f, 0f);
		zone.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.4f);
		GameObject target = new GameObject("BallTarget");
		target.transform.parent = zone.transform;
		StrikeZone sz = zone.AddComponent<StrikeZone>();
		sz.targetObj = target.transform;
		return sz;
	}

	static Athlete NewAthlete(string name)
	{
		Athlete a = new GameObject(name).AddComponent<Athlete>();
		new GameObject("model").AddComponent<Animator>().transform.parent = a.transform;
		return a;
	}

	static bool InZone(JSONNode position, float grow = 0f)
	{
		return Mathf.Abs(position[0].AsFloat) <= 0.25f + grow && Mathf.Abs(position[1].AsFloat - 1f) <= 0.3f + grow;
	}

	[Fact]
	public void TheAiAnswersThePlayerAndPitchesWhenItsPitcherIsReady()
	{
		Match();
		FB2Native.native.GetComponent<FB2Native>().SetP2PSendAI();
		Assert.Same(FB2Native.ai, FB2Native.SendP2P.Target);
		Player player = new GameObject("player").AddComponent<Player>();
		Athlete enemy = NewAthlete("enemy");
		player.Init(NewAthlete("me"), enemy);
		Assert.Equal("true", Tables.rootJson["game"]["isEnemyInit"].Value);

		PPProbe probe = new GameObject("probe").AddComponent<PPProbe>();
		DMGoogleP2P p2p = FB2Native.gpa.MakeP2P(probe.gameObject, "Player");
		enemy.athletePos = Athlete.eAthlete.pitcher;
		p2p.Send("ppReadyPlayer");
		Assert.Equal("true", Tables.rootJson["game"]["isAI"].Value);
		Assert.Equal("ppStartTimer", probe.Methods());
		Engine.Run(0.5f);
		// The AI's pitcher reaches its ready pose (the host stands for the animator's state machine).
		enemy.GetComponentInChildren<Animator>().Play("Hitter.BattingReady");
		Engine.Step(1);
		Assert.Equal("ppStartTimer,ppReadyPlayer", probe.Methods());
		Engine.Run(0.9f);
		Assert.Equal(2, probe.got.Count);
		Engine.Run(0.2f);
		JSONNode pitch = probe.got[2];
		Assert.Equal("ppPitching", pitch["method"].Value);
		Assert.Equal("Player", pitch["code"].Value);
		Assert.Contains(pitch["skillName"].Value, new[] { "fastball", "curve", "fork" });
		Assert.Equal(PlayerData.enemy.GetSkill(pitch["skillName"].Value) / 99f, pitch["skillWeight"].AsFloat, 4);
		Assert.True(InZone(pitch["position"]));

		probe.got.Clear();
		enemy.athletePos = Athlete.eAthlete.hitter;
		p2p.Send("ppReadyPlayer");
		Engine.Step(2);
		Assert.Empty(probe.got);
		enemy.GetComponentInChildren<Animator>().Play("Hitter.BattingIdle");
		Engine.Step(1);
		Assert.Equal("ppReadyPlayer", probe.Methods());
		p2p.Send("ppBatting");
		p2p.Send("ppJudgment");
		Engine.Run(2f);
		Assert.Single(probe.got);
		Assert.Empty(Dev.Faults);
	}

	[Theory]
	[InlineData("")]
	[InlineData("fireball")]
	public void TheAisPitchIsOneOfTheEnemysPitchingSkillsAtAPointOfTheZone(string special)
	{
		Match();
		PPProbe probe = new GameObject("probe").AddComponent<PPProbe>();
		FB2Native.gpa.MakeP2P(probe.gameObject, "Player");
		FB2Native.ai.specialSkill = special;
		for (int i = 0; i < 40; i++)
			FB2Native.ai.SendPitching();
		string[] skills = probe.got.Select(j => j["skillName"].Value).Distinct().OrderBy(s => s).ToArray();
		Assert.Equal(special == "" ? new[] { "curve", "fastball", "fork" } : new[] { special }, skills);
		Assert.All(probe.got, j => Assert.True(InZone(j["position"])));
		Assert.All(probe.got, j => Assert.Equal(PlayerData.enemy.GetSkill(j["skillName"].Value) / 99f, j["skillWeight"].AsFloat, 4));
	}
}

public class AiScratch
{
	[Fact]
	public void Scratch()
	{
		MatchWorld.Tables();
		Program.BuildMatchScene();
		Program.SetupMatch(false, true);
		Player player = Player.instance;
		PPProbe probe = player.gameObject.AddComponent<PPProbe>();
		System.Console.WriteLine("isEnemyInit " + Tables.rootJson["game"]["isEnemyInit"].Value);
		player.StartGame();
		player.ReadySend();
		Engine.Step(2);
		System.Console.WriteLine("after ready: " + probe.Methods());
		player.SendThrowBall(JSONNode.Parse("{\"judgment\":\"good\",\"force\":\"0.7\",\"impactDiameter\":\"0.3\",\"random\":\"0.1\",\"weight\":\"0.5\"}"));
		System.Console.WriteLine("isAI " + Tables.rootJson["game"]["isAI"].Value);
		Engine.Run(0.55f);
		MatchWorld.Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		System.Console.WriteLine("ball " + (Pitching.instance.ball != null));
		MatchWorld.Release();
		for (int i = 0; i < 60; i++) { Engine.Step(1); if (probe.got.Count > 0 && probe.got.Last()["method"].Value == "ppBatting") break; }
		System.Console.WriteLine("after release: " + probe.Methods() + " " + (probe.got.Count > 0 ? probe.got.Last().ToString() : ""));
		System.Console.WriteLine("hitter state " + Hitter.instance.GetState());
		foreach (string l in MatchWorld.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error"))) System.Console.WriteLine(l.Substring(0, System.Math.Min(400, l.Length)));
	}
}
