/*
 * These tests play a match against the AI opponent and check what it sends back, through a probe
 * component on the local Player. AiMatch builds the tables and scene and, when given FSM events,
 * wakes an FSM-driven AI before the match is set up. It then attaches the probe, and the tests
 * step the engine and read the probe's messages in the order they arrived. Zone and InZone build a
 * bare strike zone and test JSON positions against its half extents, so the pitch choices of
 * either AI can be checked without the whole scene.
 */
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>Beside the local Player: what the opponent (the AI) sends back on the "Player" channel.</summary>
public class PPProbe : MonoBehaviour
{
	/// <summary>
	/// Every handler only appends the message, so the list keeps the arrival order of all five
	/// methods together; the tests index it by position.
	/// </summary>
	public List<JSONNode> got = new List<JSONNode>();
	void ppReadyPlayer(JSONNode json) { got.Add(json); }
	void ppStartTimer(JSONNode json) { got.Add(json); }
	void ppPitching(JSONNode json) { got.Add(json); }
	void ppBatting(JSONNode json) { got.Add(json); }
	void ppJudgment(JSONNode json) { got.Add(json); }

	public string Methods()
	{
		// Joins each message's "method" field with commas, so ppStartTimer then ppReadyPlayer
		// gives "ppStartTimer,ppReadyPlayer", and an empty list gives an empty string.
		return string.Join(",", got.Select(j => j["method"].Value));
	}
}

public class AiTests
{
	/// <summary>
	/// Kept in ordinal order so it can be compared directly with the sorted distinct names in the
	/// pitching theory.
	/// </summary>
	static readonly string[] PitchingSkills = { "curve", "fastball", "fork" };

	/// <summary>The match scene with the tables and both profiles, the opponent played by the AI.</summary>
	static PPProbe AiMatch(bool isHitter, params string[] fsmAiEvents)
	{
		MatchWorld.Tables();
		MatchWorld.Scene();
		// With no events, no FSM object exists, and the first test expects FB2Native.ai as the P2P
		// target; with events, the woken object becomes the target instead.
		if (fsmAiEvents.Length > 0)
			FsmAi(fsmAiEvents).gameObject.SetActive(true);
		Program.SetupMatch(isHitter, true);
		// Added after SetupMatch, on the Player's own object, so it hears only what arrives from
		// then on.
		return Player.instance.gameObject.AddComponent<PPProbe>();
	}

	/// <summary>The user pitches a curve; the ball leaves the hand when the clip would release it.</summary>
	static void UserPitches()
	{
		UICamera.Notify(UIGame.instance.skillPivot.Find("curve").gameObject, "OnClick", null);
		// The throw's fields are JSON strings, as in a parsed message.
		Player.instance.SendThrowBall(JSON.Parse("{\"judgment\":\"good\",\"force\":\"0.7\",\"impactDiameter\":\"0.3\",\"random\":\"0.1\",\"weight\":\"0.5\"}"));
		Engine.Run(0.55f);
		MatchWorld.Play(Pitcher.instance, "Pitcher.Pitching");
		Engine.Step(2);
		// After the forced pitching clip and two frames, MatchWorld.Release lets the ball go, as
		// the clip would.
		MatchWorld.Release();
	}

	/// <summary>The tables and profiles, and a strike zone 0.5 x 0.6 at (0, 1, 0) with its ball target.</summary>
	static StrikeZone Zone()
	{
		MatchWorld.Tables();
		GameObject zone = new GameObject("StrikeZone");
		zone.transform.position = new Vector3(0f, 1f, 0f);
		// Only the collider's x and y matter to InZone, through StrikeZone.strikeZone; the tests
		// read it as 0.5 x 0.6, giving half extents of 0.25 and 0.3.
		zone.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.4f);
		GameObject target = new GameObject("BallTarget");
		// The target is a child of the zone, so tests can place it by offsets from the zone's
		// centre.
		target.transform.parent = zone.transform;
		StrikeZone sz = zone.AddComponent<StrikeZone>();
		sz.targetObj = target.transform;
		zone.SetActive(true);
		return sz;
	}

	/// <summary>
	/// Compares x and y only, ignoring depth, and grow widens both limits: with the zone at (0, 1,
	/// 0), x 0.26 fails by 0.01 but passes with grow 0.031.
	/// </summary>
	static bool InZone(JSONNode position, float grow = 0f)
	{
		Vector3 centre = StrikeZone.instance.transform.position;
		Vector2 half = StrikeZone.instance.strikeZone * 0.5f;
		return Mathf.Abs(position[0].AsFloat - centre.x) <= half.x + grow && Mathf.Abs(position[1].AsFloat - centre.y) <= half.y + grow;
	}

	/// <summary>The /ai object of a scene whose FSM plays the opponent (inactive until the test wakes it).</summary>
	static AiPlayMaker FsmAi(params string[] events)
	{
		GameObject go = new GameObject("ai");
		// Deactivated before any component is added, so AiPlayMaker does not start until the FSM's
		// event list is set and the test wakes the object.
		go.SetActive(false);
		go.AddComponent<PlayMakerFSM>().Fsm.Events = events.Select(e => new FsmEvent(e)).ToArray();
		return go.AddComponent<AiPlayMaker>();
	}

	[Fact]
	public void TheAiAnswersThePlayerAndPitchesOnceItsPitcherIsReady()
	{
		PPProbe probe = AiMatch(true);
		Assert.Same(FB2Native.ai, FB2Native.SendP2P.Target);
		Assert.Equal("true", Tables.rootJson["game"]["isEnemyInit"].Value);
		Player.instance.StartGame();
		// The built-in AI answers readiness with the timer alone, and nothing more comes in the
		// next half second until its pitcher reaches Ready.
		Player.instance.ReadySend();
		Engine.Step(2);
		Assert.Equal("true", Tables.rootJson["game"]["isAI"].Value);
		Assert.Equal("ppStartTimer", probe.Methods());
		Engine.Run(0.5f);
		Assert.Single(probe.got);
		MatchWorld.Play(Pitcher.instance, "Pitcher.Ready");
		Engine.Step(1);
		Assert.Equal("ppStartTimer,ppReadyPlayer", probe.Methods());
		// The pitch comes between 0.9 s and 1.1 s after the ready answer.
		Engine.Run(0.9f);
		Assert.Equal(2, probe.got.Count);
		Engine.Run(0.2f);
		JSONNode pitch = probe.got[2];
		Assert.Equal("ppPitching", pitch["method"].Value);
		Assert.Contains(pitch["skillName"].Value, PitchingSkills);
		// The skill weight is the enemy's skill level divided by 99, compared to four decimals.
		Assert.Equal(PlayerData.enemy.GetSkill(pitch["skillName"].Value) / 99f, pitch["skillWeight"].AsFloat, 4);
		Assert.True(InZone(pitch["position"]));
		Assert.Equal(pitch["skillName"].Value, Pitcher.instance.GetSkillName());
		// The pitch also moves the strike zone's target to the sent position.
		Assert.Equal(DMData.Json2Vector3(pitch["position"].AsArray), StrikeZone.instance.targetObj.position);
	}

	/// <summary>Strikes pitched with 30 seeds: the AI's swing reaches the zone, and it hits some and whiffs others.</summary>
	[Fact]
	public void TheAiBatsAtTheUsersPitchAndAnswersWithItsSwing()
	{
		List<Hitter.eState> states = new List<Hitter.eState>();
		// A swing can hit or whiff depending on Random, so thirty seeds must produce both
		// outcomes; each seed is applied after AiMatch, so every run repeats exactly.
		for (int seed = 1; seed <= 30; seed++)
		{
			PPProbe probe = AiMatch(false);
			Random.InitState(seed);
			Player.instance.StartGame();
			Player.instance.ReadySend();
			Engine.Step(2);
			Assert.Equal("ppReadyPlayer", probe.Methods());
			UserPitches();
			Assert.True(StrikeZone.instance.IsTargetStrike());
			// Waits up to 120 frames for a second message; got[0] is the ppReadyPlayer answer, so
			// the swing is got[1].
			for (int i = 0; i < 120 && probe.got.Count < 2; i++)
				Engine.Step(1);
			JSONNode swing = probe.got[1];
			Assert.Equal("ppBatting", swing["method"].Value);
			Hitter.eState state = (Hitter.eState)swing["state"].AsInt;
			states.Add(state);
			Assert.Equal(2, swing["battingAlpha"].Count);
			Assert.Equal(state, Hitter.instance.GetState());
			if (state == Hitter.eState.Hit) // on the bat's face, within the zone's depth
			{
				Assert.True(swing["hitNormal"][2].AsFloat > 0f);
				Assert.InRange(swing["ratioY"].AsFloat, -1f, 1f);
			}
			// The judgment gets no reply: a second later the count is still two.
			Player.instance.SendJudgment("single");
			Engine.Run(1f);
			Assert.Equal(2, probe.got.Count);
		}
		Assert.Contains(Hitter.eState.Hit, states);
		Assert.Contains(Hitter.eState.Whiff, states);
	}

	[Theory]
	[InlineData("")]
	[InlineData("fireball")]
	public void TheAisPitchIsOneOfTheEnemysPitchingSkillsAtAPointOfTheZone(string special)
	{
		Zone();
		PPProbe probe = new GameObject("probe").AddComponent<PPProbe>();
		FB2Native.gpa.MakeP2P(probe.gameObject, "Player");
		FB2Native.ai.specialSkill = special;
		// Forty pitches are enough to see all three skills when no special skill is set; with
		// "fireball", every pitch uses it.
		for (int i = 0; i < 40; i++)
			FB2Native.ai.SendPitching();
		// Reset so later tests pitch with the default skills.
		FB2Native.ai.specialSkill = null;
		Assert.Equal(special == "" ? PitchingSkills : new[] { special }, probe.got.Select(j => j["skillName"].Value).Distinct().OrderBy(s => s));
		Assert.All(probe.got, j => Assert.True(InZone(j["position"])));
		Assert.All(probe.got, j => Assert.Equal(PlayerData.enemy.GetSkill(j["skillName"].Value) / 99f, j["skillWeight"].AsFloat, 4));
	}

	[Fact]
	public void AnFsmAiGetsThePlayersMessagesAsEventsAndJudgesItsSwing()
	{
		PPProbe probe = AiMatch(false, "PP / ppInitPlayer", "PP / ppPitching");
		AiPlayMaker ai = GameObject.Find("/ai").GetComponent<AiPlayMaker>();
		Assert.Same(ai, FB2Native.SendP2P.Target);
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(ai.gameObject, "FSM");
		// Of the two events the FSM knows, only ppInitPlayer has been sent at setup, and its
		// message is stored under AI/PP in the root JSON.
		Assert.Equal(new[] { "PP / ppInitPlayer" }, fsm.Fsm.SentEvents);
		Assert.Equal("ppInitPlayer", Tables.rootJson["AI"]["PP"]["method"].Value);
		Player.instance.StartGame();
		Player.instance.ReadySend();
		Engine.Step(2);
		// Readiness adds no event to those already sent.
		Assert.Single(fsm.Fsm.SentEvents);
		UserPitches();
		Assert.Equal("PP / ppPitching", fsm.Fsm.LastEvent);
		Assert.Equal("curve", Tables.rootJson["AI"]["PP"]["skillName"].Value);

		// The FSM swings and misses, then sends the result back.
		JSONNode swing = JSON.Parse(DMGoogleP2P.MakeData("Player", "ppBatting"));
		swing["state"].AsInt = (int)Hitter.eState.Whiff;
		ai.SetBatting(swing);
		// Steps at most 120 frames for the FSM to reach the judgment event after the whiff is set.
		for (int i = 0; i < 120 && fsm.Fsm.LastEvent != "GAME / Judgment"; i++)
			Engine.Step(1);
		Assert.Equal("GAME / Judgment", fsm.Fsm.LastEvent);
		Assert.Equal(2, swing["battingAlpha"].Count);
		// SendPP forwards the swing to the Player, whose hitter then shows the whiff.
		ai.SendPP(swing);
		Assert.Equal("ppBatting", probe.got.Last()["method"].Value);
		Assert.Equal(Hitter.eState.Whiff, Hitter.instance.GetState());

		Player.instance.SendJudgment("single");
		// The judgment leaves the stored pitch message untouched.
		Assert.Equal("curve", Tables.rootJson["AI"]["PP"]["skillName"].Value);
		// One frame after the AI object is destroyed, the P2P target is cleared and the AI key
		// removed from the root JSON.
		Object.Destroy(ai.gameObject);
		Engine.Step(1);
		Assert.Null(FB2Native.SendP2P);
		Assert.False(Tables.rootJson.ContainsKey("AI"));
	}

	[Theory]
	[InlineData(0.1f, -0.2f, false, "in")]
	[InlineData(0.25f, 0f, false, "border")]
	[InlineData(0f, 0.3f, false, "out")]
	[InlineData(0.25f, 0f, true, "in")]
	[InlineData(0.39f, 0.1f, true, "border")]
	public void TheFsmAiTellsWhereThePitchIsAgainstItsAreas(float x, float y, bool wide, string area)
	{
		// Rows one to three use the default areas: (0.1, -0.2) is in, (0.25, 0) on the zone's edge
		// is border, and (0, 0.3) is out.
		StrikeZone zone = Zone();
		AiPlayMaker ai = FsmAi();
		ai.gameObject.SetActive(true);
		if (wide)
			ai.SetArea(JSON.Parse("{\"in\":[\"0.6\",\"0.6\"],\"out\":[\"0.8\",\"0.8\"]}"));
		zone.targetObj.position = zone.transform.position + new Vector3(x, y, 0f);
		JSONClass json = new JSONClass();
		ai.GetBallArea(json);
		Assert.Equal(area, json["area"].Value);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheFsmAiPitchesInsideTheZoneOrJustOutsideIt(bool isBall)
	{
		Zone();
		AiPlayMaker ai = FsmAi();
		ai.gameObject.SetActive(true);
		// Thirty draws each: a strike lands inside the zone, and a ball lands outside it but
		// within 0.031 of its edges.
		for (int i = 0; i < 30; i++)
		{
			JSONNode json = JSON.Parse("{\"isBall\":\"" + isBall + "\"}");
			ai.RandomPitchingPosition(json);
			Assert.Equal(!isBall, InZone(json["position"]));
			Assert.True(InZone(json["position"], 0.031f));
		}
	}
}
