/*
 * Builds the match scene as the game loads it and checks how a match is set up. MatchWorld runs
 * the steps in a fixed order: Tables resets the world and loads the two profiles, Scene loads the
 * "Game" scene, and Program.SetupMatch assigns the roles. It also records every decrypted P2P
 * message and every engine log line for the tests to read. MatchSetupTests covers the role setup,
 * loading models from the tables, the object actions, the skill menu, the costume colours and the
 * batting control type.
 */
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
/// The match scene (Resources/Scenes/Game, loaded by name as the game loads it) with the tables and the
/// two profiles, set up as the scene's FSMs would; what the Player sends over P2P is recorded.
/// </summary>
static class MatchWorld
{
	/// <summary>
	/// Both lists are cleared in Tables, so a test sees only the messages and log lines produced
	/// since its own setup.
	/// </summary>
	public static readonly List<JSONNode> Sent = new List<JSONNode>();
	public static readonly List<string> Log = new List<string>();

	static MatchWorld()
	{
		// The static constructor runs once, so the log handler is attached a single time however
		// many tests run.
		Engine.Logged += line => Log.Add(line);
	}

	/// <summary>Tables and profiles only (no scene).</summary>
	public static void Tables(Action<JSONNode> profile = null)
	{
		// The world is reset before the language and market are set, so these values and the
		// profiles land in fresh tables.
		World.Fresh();
		global::Tables.rootJson["platform"]["language"] = "en";
		global::Tables.rootJson["platform"]["market"] = "google";
		// The profiles are read from the GameServer folder next to the test assembly.
		string server = Path.Combine(AppContext.BaseDirectory, "GameServer");
		global::Tables.rootJson["user"] = JSONNode.Parse(File.ReadAllText(Path.Combine(server, "user.json")));
		global::Tables.rootJson["enemy"] = JSONNode.Parse(File.ReadAllText(Path.Combine(server, "enemy.json")));
		// The profile callback edits the parsed user profile before anything reads it, for example
		// to add a skill level.
		if (profile != null)
			profile(global::Tables.rootJson["user"]);
		Assert.NotNull(global::Tables.instance.chaJson);
		Sent.Clear();
		Log.Clear();
		FB2Native.InitNative();
		// The "p2p" field of each outgoing message is decrypted and stored, so tests can compare
		// method names in plain text.
		FB2Native.SendP2P = json => Sent.Add(DMGooglePlay.p2pDecryption(json["p2p"]));
	}

	/// <summary>The match scene comes up as the game loads it (at the end of a frame; Start in the next).</summary>
	public static void Scene()
	{
		DMResource.instance.LoadScene("Game");
		// The scene comes up at the end of one frame and its Start runs in the next, which is why
		// two frames are stepped.
		Engine.Step(2);
	}

	public static void Start(bool isHitter, Action<JSONNode> profile = null)
	{
		Tables(profile);
		Scene();
		Program.SetupMatch(isHitter, false);
	}

	/// <summary>The methods sent so far.</summary>
	public static string Methods
	{
		// For example, right after a hitter's setup this reads "ppInitPlayer".
		get { return string.Join(",", Sent.Select(j => j["method"].Value)); }
	}

	/// <summary>A message from the opponent, as the P2P hub delivers it.</summary>
	public static void Recv(string method, string fields = "")
	{
		// fields is pasted after the method, so it must begin with a comma: Recv("m", ",\"a\":1")
		// delivers {"code":"Player","method":"m","a":1}.
		DMGooglePlay.instance.GooRecvP2P(JSONNode.Parse("{\"code\":\"Player\",\"method\":\"" + method + "\"" + fields + "}"));
	}

	public static void Play(Athlete athlete, string state, float time = 0f)
	{
		// Plays the state on layer 0, starting at the given normalized time.
		athlete.GetComponentInChildren<Animator>().Play(state, 0, time);
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);
	}

	public static PlayMakerFSM Fsm(Component c, string name)
	{
		return PlayMakerFSM.FindFsmOnGameObject(c.gameObject, name);
	}

	/// <summary>Runs an action as a state of an FSM on owner (a new object when null).</summary>
	public static T Run<T>(Action<T> set, GameObject owner = null) where T : FsmStateAction, new()
	{
		T a = new T();
		// Each call adds a new PlayMakerFSM. Reset comes before set so the action's defaults do
		// not overwrite the test's values, and OnEnter runs last, as the state would enter.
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
		// The callback receives the pitcher's states. At Windup it keeps the ball, throws it with
		// the skill and weight, and optionally forces the start point. At BallThrow it launches
		// the ball from ballEquip with a factor of 1.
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
		// Frames are stepped until the windup enables Pitching, and then Release waits for
		// Pitching to turn off again.
		while (!Pitching.instance.enabled)
			Engine.Step();
		Release();
		return ball;
	}

	/// <summary>The release: frames run until the pitching clip's time reaches the throw time.</summary>
	public static void Release()
	{
		// The test fails if StepUntil reports that the condition never came true.
		Assert.True(World.StepUntil(() => !Pitching.instance.enabled));
	}

	/// <summary>Frames run until the thrown ball's path ends (at the catcher, or at the clip's end).</summary>
	public static void ToTheCatcher(_Ball ball)
	{
		_BallThrow thrown = ball.ballThrow;
		// Unity's overloaded bool check also ends the loop once the thrown object is destroyed.
		while (thrown && thrown.IsAnimation)
			Engine.Step();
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
		// Setup sends exactly one message.
		Assert.Equal("ppInitPlayer", MatchWorld.Methods);
		// The markers are hidden once their planes are taken; the scene light was copied and removed.
		Transform ground = GameObject.Find("/Ground").transform;
		Assert.False(ground.Find("FoulLineLeft").gameObject.activeSelf);
		Assert.False(ground.Find("FoulCycle").gameObject.activeSelf);
		Assert.Null(GameObject.Find("/MainLight"));
		Assert.Equal(1.2f, GameLight.instance.GetComponent<Light>().intensity);
		Assert.Same(GameLight.instance.transform, DMLight.shadowTM);
		// After SetupMatch the fence counts, so the same point that is a single in
		// FenceCountsOnlyAfterInitScene is a homerun here.
		Assert.Equal("homerun", GameScene.instance.CaclJudgment(new Vector3(0, 0, 70)));
		Assert.False(_BallData.instance.ballFlyObj.activeSelf);
		Assert.EndsWith("(Clone)", _BallData.instance.ballFlyObj.name);
	}

	static string[] Parts(GameObject go)
	{
		// Returns the material names in renderer order, so comparisons also check the order of the
		// parts.
		return go.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Select(m => m.name).ToArray();
	}

	[Fact]
	public void CharacterBatAndCatcherModelsComeFromTheTables()
	{
		MatchWorld.Tables();
		GameObject go = Character.LoadCharacterFromID("h01", "bat02", null, null);
		Character c = go.GetComponent<Character>();
		Assert.Equal("h01", go.name);
		// h01 lists seven parts, including a band that the fallback model below does not have.
		Assert.Equal(new[] { "face01", "hair01", "over01", "under01", "hand01", "shoes01", "band01" }, Parts(go));
		Assert.Equal("Toon/Skin", go.GetComponent<SkinnedMeshRenderer>().sharedMaterial.shader.name);
		Assert.Equal("pivot_ballLeft", c.GetPivot(Character.eEquip.ball).name); // left-handed
		Assert.Equal("GAME / LeftHand", go.GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		GameObject bat = c.GetEquip(Character.eEquip.bat);
		Assert.Equal("bat02", bat.name);
		Assert.Equal(LayerMask.NameToLayer("Object"), bat.layer);
		Assert.Same(c.GetPivot(Character.eEquip.bat).GetComponent<CapsuleCollider>(), c.batCollider);
		c.SetController(Athlete.eAthlete.pitcher);
		// A left-handed character gets the "Left" variant of the pitcher controller.
		Assert.Equal("controlpitcherLeft", go.GetComponent<Animator>().runtimeAnimatorController.name);

		// Unknown ids fall back to h00 and bat01; a costume part wins when it is an asset.
		Transform parent = new GameObject("parent").transform;
		// h99 and bat99 are unknown and fall back to h00 and bat01. Of the costume parts, face01
		// replaces the default, "null" keeps hair00, and over09 is not an asset, so over00 stays.
		GameObject other = Character.LoadCharacterFromID("h99", "bat99", new DMInstantiate(parent), JSONNode.Parse("{\"parts\":[\"face01\",\"null\",\"over09\"]}"));
		Assert.Same(parent, other.transform.parent);
		Assert.Equal("bat01", other.GetComponent<Character>().batID);
		Assert.Equal(new[] { "face01", "hair00", "over00", "under00", "hand00", "shoes00" }, Parts(other));
		Assert.Equal("pivot_ball", other.GetComponent<Character>().GetPivot(Character.eEquip.ball).name);

		GameObject catcher = Catcher.LoadCatcherFromID("c01", null);
		Assert.Equal("c01", catcher.GetComponent<Catcher>().id);
		Assert.Equal(new[] { "face01", "over01", "under01", "hand01" }, Parts(catcher));
		catcher.GetComponent<Catcher>().SetShopController();
		Assert.Equal("shop0", catcher.GetComponent<Animator>().runtimeAnimatorController.name);

		// A part that is not an asset is logged and left out; a comma-decimal locale reads the colours the same.
		Tables.instance.chaJson["h00"]["parts"][1] = "hair99";
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Assert.Equal(new[] { "face00", "over00", "under00", "hand00", "shoes00" }, Parts(Character.LoadCharacterFromID("h00", "bat01", null, null)));
			Assert.Equal(new Color(0.9f, 0.75f, 0.6f, 1f), DMRender.instance.sceneMaterialKeys["Toon/Skin"].color);
			Catcher.LoadCatcherFromID("c01", null);
			Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), DMRender.instance.sceneMaterialKeys["Toon/Hair"].color);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Assert.True(DMMaterial.IsStremingTexture);

		// A character whose model is not an asset is logged and gives null.
		Tables.instance.chaJson["h00"]["type"] = "9";
		Assert.Null(Character.LoadCharacterFromID("h00", "bat01", null, null));
		Assert.Contains(MatchWorld.Log, l => l.Contains("LoadCharacterFromID:h00:bat01"));
	}

	[Fact]
	public void ObjectActionsLoadSwapAndFindTheModels()
	{
		MatchWorld.Start(true);
		FsmGameObject store = new FsmGameObject("o");
		// Unset object fields of a saved FSM action are None variables, not null.
		Action<FB2LoadObject> none = a => { a.parent = new FsmGameObject(); a.spawnPoint = new FsmGameObject(); a.spawnRotation = new FsmGameObject(); a.storeObject = store; };
		// A character loaded by id gets the "controlmenu" controller and is placed at the given
		// position.
		FB2LoadObject load = MatchWorld.Run<FB2LoadObject>(a => { none(a); a.valueType = FB2LoadObject.eFrom.CharacterID; a.valueJs = "h01"; a.position = new Vector3(1f, 0f, 2f); });
		GameObject first = store.Value;
		Assert.Equal("h01", first.GetComponent<Character>().chaID);
		Assert.Equal("controlmenu", first.GetComponent<Animator>().runtimeAnimatorController.name);
		Assert.Equal(new Vector3(1f, 0f, 2f), first.transform.position);
		// The object is destroyed only at the end of a frame, so one frame is stepped before the
		// overloaded == can report the first object as gone; the new one takes the same position.
		load.OnEnter(); // replaces the stored object in place
		Engine.Step();
		Assert.True(first == null);
		Assert.Equal(new Vector3(1f, 0f, 2f), store.Value.transform.position);
		// With replace off, each key form loads another object into the same variable. The paths
		// point into the user profile's characters, bats and catchers.
		MatchWorld.Run<FB2LoadObject>(a => { a.valueType = FB2LoadObject.eFrom.CharactersKey; a.valueJs = "/DB/user/characters/1"; none(a); a.replace = false; });
		Assert.Equal("bat02", store.Value.GetComponent<Character>().batID);
		MatchWorld.Run<FB2LoadObject>(a => { a.valueType = FB2LoadObject.eFrom.CatcherID; a.valueJs = "c01"; none(a); a.replace = false; });
		Assert.Equal("shop0", store.Value.GetComponent<Animator>().runtimeAnimatorController.name);
		MatchWorld.Run<FB2LoadObject>(a => { a.valueType = FB2LoadObject.eFrom.BatKey; a.valueJs = "/DB/user/bats/1"; none(a); a.replace = false; });
		Assert.Equal("bat02", store.Value.name);
		MatchWorld.Run<FB2LoadObject>(a => { a.valueType = FB2LoadObject.eFrom.CatcherKey; a.valueJs = "/DB/user/catchers/0"; none(a); a.replace = false; });
		Assert.Equal("c00", store.Value.GetComponent<Catcher>().id);

		// The user bats: the hitter's bat, then a new bat for the user.
		FsmGameObject found = MatchWorld.Run<FB2GetGlobalGameObject>(a => { a.target = FB2GetGlobalGameObject.eTarget.hitter; a.type = FB2GetGlobalGameObject.eType.bat; a.store = new FsmGameObject("b"); }).store;
		Assert.Same(Hitter.instance.character.GetEquip(Character.eEquip.bat), found.Value);
		Assert.Equal("bat01", found.Value.name);
		Tables.rootJson["key"] = "1";
		// Key "1" read from /DB/key gives the hitter bat02 after a frame and writes "1" into the
		// user's character 0 bat.
		MatchWorld.Run<FB2SetGlobalGameObject>(a => { a.type = FB2SetGlobalGameObject.eType.bat; a.keyJs = "/DB/key"; a.storeObject = new FsmGameObject("s"); });
		Engine.Step();
		Assert.Equal("bat02", Hitter.instance.character.GetEquip(Character.eEquip.bat).name);
		Assert.Equal("1", Tables.rootJson["user"]["characters"]["0"]["bat"].Value);
		GameObject oldCatcher = NetData.instance.playerData.catcher;
		MatchWorld.Run<FB2SetGlobalGameObject>(a => { a.type = FB2SetGlobalGameObject.eType.catcher; a.keyJs = "/DB/user/catcher"; });
		Engine.Step();
		// The old catcher is destroyed once the new one is set up.
		Assert.True(oldCatcher == null);
		Assert.Equal("c00", NetData.instance.playerData.catcher.GetComponent<Catcher>().id);

		GameObject enemyModel = NetData.instance.enemyData.character;
		Tables.rootJson["enemy"]["athlete"] = "1";
		Tables.rootJson["enemy"]["characters"]["1"] = JSONNode.Parse("{\"id\":\"h00\",\"bat\":\"0\"}");
		// The enemy's athlete index 1 now points at h00, so refreshing the enemy data replaces the
		// model reference.
		MatchWorld.Run<FB2UpdatePlayerData>(a => { a.target = FB2UpdatePlayerData.eTarget.enemy; });
		Assert.Equal("h00", NetData.instance.enemyData.athilte["id"].Value);
		Assert.True(enemyModel != null); // only the reference is dropped
		Assert.NotSame(enemyModel, NetData.instance.enemyData.character);
	}

	[Fact]
	public void SkillMenuListsThePlayersSkillsAndSetsTheWeights()
	{
		// The profile gives the user fireball at level 3 and a gauge (furi) of 40. A pitcher's
		// ready message followed by two frames builds the skill icons.
		MatchWorld.Start(false, user => { user["characters"]["0"]["skills"]["fireball"] = "3"; user["furi"] = "40"; });
		Player.instance.ReadySend();
		Engine.Step(2);
		Transform pivot = UIGame.instance.skillPivot;
		// Only the pitching skills fastball and curve are shown at first.
		Assert.Equal("fastball,curve", string.Join(",", pivot.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
		Transform fastball = pivot.Find("fastball");
		int level = PlayerData.user.GetSkill("fastball");
		// Labels show the level plus one, so level 0 reads "LV.1".
		Assert.Equal("LV." + (level + 1), fastball.Find("lv").GetComponent<UILabel>().text);
		Assert.Equal(Tables.instance.GetSkill("fastball")["name"].Value, fastball.Find("check/name2").GetComponent<UILabel>().text);
		Assert.Same(PlayerData.user.skillTexList["fastball"].texture, fastball.Find("icon").GetComponent<UITexture>().mainTexture);
		Assert.Equal("fastball", Pitcher.instance.GetSkillName()); // the first icon is selected
		Assert.True(BallTrail.instance.IsActiveTrail);
		Assert.True(UIGame.instance.dragButton.activeSelf); // the pitcher drags
		Assert.False(UIGame.instance.pressButton.activeSelf);

		// Specials show from a full gauge (furi 100) on, with their own level.
		UIGame.instance.SetSpecialSkillIcon();
		Assert.Null(pivot.Find("fireball"));
		NetData.instance.playerData.data["furi"] = "100";
		UIGame.instance.SetSpecialSkillIcon();
		// Fireball stored at level 3 is shown as "LV.4".
		Assert.Equal("LV.4", pivot.Find("fireball/lv").GetComponent<UILabel>().text);

		// Labels are filled once a round.
		fastball.Find("lv").GetComponent<UILabel>().text = "x";
		UIGame.instance.SetSkillIcon();
		Assert.Equal("x", fastball.Find("lv").GetComponent<UILabel>().text);
		UIGame.instance.SetChangeRound();
		UIGame.instance.SetSkillIcon();
		Assert.Equal("LV." + (level + 1), fastball.Find("lv").GetComponent<UILabel>().text);

		UICamera.Notify(pivot.Find("curve").gameObject, "OnClick", null);
		int curve = PlayerData.user.GetSkill("curve");
		Assert.Equal("curve", Pitcher.instance.GetSkillName());
		// A normal skill's weight is its level over 98, and the gauge then scales it: half gauge
		// gives curve / 98 × 0.5.
		Assert.Equal(curve / 98f, Pitcher.instance.GetSkillWeight(), 5);
		Player.instance.SetSkillWeightFromGauge(0.5f);
		Assert.Equal(curve / 98f * 0.5f, Pitcher.instance.throwSkillWeight, 5);
		// Not a pitching skill: the character table's value over the upgrade steps (1 / 5).
		Player.instance.SetSkillWeightFromName("fireball");
		Assert.Equal(0.2f, Pitcher.instance.GetSkillWeight(), 5);

		Func<Action<FB2GetActSkillWeight>, float> act = set => MatchWorld.Run<FB2GetActSkillWeight>(a => { set(a); a.store = new FsmFloat("w"); }).store.Value;
		Assert.Equal(0.2f, act(a => a.target = FB2GetActSkillWeight.Target.pitcher), 5);
		Assert.Equal(level / 98f, MatchWorld.Run<FB2GetNormalSkillWeight>(a => { a.skillKeyJs = "fastball"; a.store = new FsmFloat("w"); }).store.Value, 5);
		// The special weight is expected as the level times 0.2: fireball at level 3 gives 0.6,
		// and a skill the user lacks gives 0.
		Assert.Equal(0.6f, MatchWorld.Run<FB2GetSpecialSkillWeight>(a => { a.skillKeyJs = "fireball"; a.store = new FsmFloat("w"); }).store.Value, 5);
		Assert.Equal(0f, MatchWorld.Run<FB2GetSpecialSkillWeight>(a => { a.skillKeyJs = "homerunSwing"; a.store = new FsmFloat("w"); }).store.Value);
		Func<FB2GetCharacterStat.eTarget, FB2GetCharacterStat.eStat, float> stat = (t, st) => MatchWorld.Run<FB2GetCharacterStat>(a => { a.target = t; a.stat = st; a.store = new FsmFloat("s"); }).store.Value;
		// The user pitches here, so the hitter target reads the enemy's stats, while the pitcher
		// and user targets read the user's.
		Assert.Equal(PlayerData.enemy.GetStat(PlayerData.eStat.impact, "speed"), stat(FB2GetCharacterStat.eTarget.hitter, FB2GetCharacterStat.eStat.impact_speed), 5);
		Assert.Equal(PlayerData.user.GetStat(PlayerData.eStat.power, "velocity"), stat(FB2GetCharacterStat.eTarget.pitcher, FB2GetCharacterStat.eStat.power_velocity), 5);
		Assert.Equal(PlayerData.user.GetStat(PlayerData.eStat.pitch, "diameter"), stat(FB2GetCharacterStat.eTarget.user, FB2GetCharacterStat.eStat.pitch_diameter), 5);
	}

	[Fact]
	public void TheNextMatchWithAnotherAthleteShowsItsSkillIcons()
	{
		// Athlete 1 gets fork at level 1 in the profile. The second match reloads the scene and
		// runs setup again after the lobby's data refresh.
		MatchWorld.Start(false, user => user["characters"]["1"]["skills"]["fork"] = "1");
		Player.instance.ReadySend();
		Engine.Step(2);
		// The lobby picks the other athlete; the match scene comes up again for the next match.
		Tables.rootJson["user"]["athlete"] = "1";
		MatchWorld.Run<FB2UpdatePlayerData>(a => a.target = FB2UpdatePlayerData.eTarget.user);
		MatchWorld.Scene();
		Program.SetupMatch(false, false);
		Player.instance.ReadySend();
		Engine.Step(2);
		Transform fork = UIGame.instance.skillPivot.Find("fork");
		Assert.True(fork.gameObject.activeSelf);
		Assert.Equal("fork", PlayerData.user.skillTexList["fork"].texture.name);
		Assert.Same(PlayerData.user.skillTexList["fork"].texture, fork.Find("icon").GetComponent<UITexture>().mainTexture);
	}

	[Fact]
	public void TheCostumeColoursReachTheHairAndSkinOfEachModel()
	{
		MatchWorld.Start(true);
		// Finds the single material named after the part, so a model without that part, or with it
		// twice, fails the test.
		Func<GameObject, string, Color> color = (go, part) => go.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Single(m => m.name == part).color;
		Assert.Equal(new Color(0.2f, 0.1f, 0.05f, 1f), color(NetData.instance.playerData.character, "hair00"));
		// The player's and the enemy's hair are expected in different colours, so a shared
		// material would not do.
		Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), color(NetData.instance.enemyData.character, "hair01")); // each model keeps its own
		Assert.Equal(new Color(0.85f, 0.7f, 0.55f, 1f), color(NetData.instance.enemyData.character, "face01"));
		Assert.Equal(new Color(0.9f, 0.75f, 0.6f, 1f), color(NetData.instance.playerData.catcher, "face00"));
	}

	/// <summary>
	/// Rease is expected when option B is "true" or the league is pro; otherwise the control is
	/// Press. A pitcher always drags.
	/// </summary>
	[Theory]
	[InlineData(true, "", false, UIGame.eBattingCtrl.Press)]
	[InlineData(true, "true", false, UIGame.eBattingCtrl.Rease)]
	[InlineData(true, "", true, UIGame.eBattingCtrl.Rease)]
	[InlineData(false, "", false, UIGame.eBattingCtrl.Press)]
	public void ControlTypeFollowsTheOptionAndTheLeague(bool hitter, string optionB, bool pro, UIGame.eBattingCtrl ctrl)
	{
		MatchWorld.Start(hitter);
		DMDataPrefs.SetString("option/battingControlB", optionB);
		Tables.rootJson["league"]["pro"].AsBool = pro;
		UIGame.instance.SetControl();
		Assert.Equal(ctrl, UIGame.instance.ctrl);
		// The press button shows only for a hitter on Press, and the drag button always shows the
		// opposite of it.
		Assert.Equal(hitter && ctrl == UIGame.eBattingCtrl.Press, UIGame.instance.pressButton.activeSelf);
		Assert.NotEqual(UIGame.instance.pressButton.activeSelf, UIGame.instance.dragButton.activeSelf);
		Assert.True(UIGame.instance.touch.gameObject.activeSelf);
	}
}
