/*
 * Exercises the game's table store and the JSON actions that FSM states use, all against one
 * profile fixture. TablesWorld rebuilds the world, seeds Tables.rootJson with a platform language,
 * a market and the user profile, and only then reads Tables.instance, so every lookup in a test
 * sees those settings. The helpers read and write JsonPlaymaker paths on one PlayMakerFSM: /DB/...
 * reaches Tables.rootJson, while /JS/... values belong to a single FSM, as the check with a second
 * FSM shows. Run drives an action the way a state would, so Sent reports only that action's event.
 * TablesTests covers loading rules, path access, level and experience math, skill lookups, filters
 * and mission conditions.
 */
using System;
using System.IO;
using System.Reflection;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>A fresh engine with the tables loaded (language en, market google as DMNative sets
/// them), a profile at /DB/user, and an FSM to run actions in as a state would.</summary>
public abstract class TablesWorld : IDisposable
{
	/// <summary>
	/// Profile placed under /DB/user. Numbers are stored as JSON strings. Later asserts rely on
	/// particular values here: gold 1000, the two "true" entries under item (JsQuery counts 2), the
	/// three-element episode 0 array (RemoveFromKey leaves 2), slot 1 holding h01 and bat01 (the
	/// card condition passes), and h00's fastball and curve skills.
	/// </summary>
	protected const string UserJs = """
		{"id":"u1","nickname":"Slugger","exp":"320","gold":"1000","athlete":"0","catcher":"0",
		"characters":{"0":{"id":"h00","bat":"0","lv":"1","stat":["10","5","0","20"],"skills":{"fastball":"5","curve":"2"},"trait":{"exp":"160","get":["buy01"]}},
		 "1":{"id":"h01","bat":"1","lv":"0","stat":["0","0","0","0"]}},
		"bats":{"0":{"id":"bat01","lv":"2","stat":["5","5","5","0"],"skills":{"homerunSwing":"1"}},"1":{"id":"bat02","lv":"0"}},
		"catchers":{"0":{"id":"c00","lv":"1","stat":["0","0","0","10"]}},
		"item":{"item00":"true","item01":"true"},"item02":"1",
		"mapStar":{"0":{"0":"3","1":"2","2":"1"},"1":{"0":"1"}},"episode":{"0":["true","true","false"]}}
		""";
	/// <summary>
	/// The FSM every helper resolves /JS/ paths against; a new one is made on each Load.
	/// </summary>
	protected PlayMakerFSM pm;
	protected Tables db;

	protected TablesWorld()
	{
		// Every test starts from language en and market google; a theory calls Load again to try
		// other pairs.
		Load("en", "google");
	}

	/// <summary>
	/// The platform and user nodes must be set before Tables.instance is read, because
	/// LanguageAndMarketRules gets different tables by calling Load again with other settings. The
	/// static resets that follow stop a replacement dictionary, JSON list entries or a NetData
	/// instance from an earlier test carrying over.
	/// </summary>
	protected void Load(string language, string market)
	{
		World.Fresh();
		Tables.rootJson = new JSONClass();
		Tables.rootJson["platform"]["language"] = language;
		Tables.rootJson["platform"]["market"] = market;
		Tables.rootJson["user"] = JSONNode.Parse(UserJs);
		db = Tables.instance;
		JSON.ReplaceDic = null;
		JsonPlaymaker.jsonList.Clear();
		World.ForgetStatic(typeof(NetData), "_instance");
		pm = new GameObject("fsm").AddComponent<PlayMakerFSM>();
	}

	/// <summary>
	/// Clears the statics that loading sets, so DMAssetManager.language_code ("_en" after an en
	/// load) does not reach the next test class.
	/// </summary>
	public void Dispose()
	{
		JSON.ReplaceDic = null;
		DMAssetManager.language_code = string.Empty;
	}

	/// <summary>Runs an action in pm's state: Reset, the fields, OnEnter (and OnExit if asked).</summary>
	protected T Run<T>(Action<T> set, bool exit = false) where T : FsmStateAction, new()
	{
		T a = new T();
		a.Fsm = pm.Fsm;
		a.Reset();
		set(a);
		// Cleared after Reset and the setters, so events from the setup never show up in Sent.
		pm.Fsm.SentEvents.Clear();
		a.OnEnter();
		if (exit)
			a.OnExit();
		return a;
	}

	/// <summary>The event the last action sent, or null.</summary>
	protected string Sent
	{
		get { return pm.Fsm.SentEvents.Count == 0 ? null : pm.Fsm.SentEvents[pm.Fsm.SentEvents.Count - 1]; }
	}

	/// <summary>
	/// Resolves a path to its string value. A string without a path prefix comes back unchanged, as
	/// the "plain" check in ValuesByPath shows.
	/// </summary>
	protected string S(string path)
	{
		return JsonPlaymaker.GetStringFromKey(path, pm.Fsm);
	}

	protected JSONNode J(string path)
	{
		return JsonPlaymaker.GetJsonFromKey(path, pm.Fsm);
	}

	/// <summary>
	/// Parses the JSON text and stores the node at the path, replacing what was there.
	/// </summary>
	protected void Put(string path, string json)
	{
		JsonPlaymaker.SetJsonFromKey(pm.Fsm, path, JSONNode.Parse(json));
	}

	protected void Set(string path, string value)
	{
		JsonPlaymaker.SetStringFromKey(pm.Fsm, path, value);
	}

	protected string Keys(string path)
	{
		return string.Join(" ", J(path).AsObject.Dict.Keys);
	}

	protected static FsmEvent E(string name)
	{
		return new FsmEvent(name);
	}

	protected static FsmString[] Strs(params string[] values)
	{
		// Relies on the implicit string-to-FsmString conversion, giving unnamed FsmStrings for
		// action array fields.
		return Array.ConvertAll(values, v => (FsmString)v);
	}
}

public class TablesTests : TablesWorld
{
	[Fact]
	public void LoadTablesFillsEveryTableForTheLanguageAndMarket()
	{
		// Each listed table must be present and non-empty; the key is passed as the failure
		// message so the missing table is named.
		foreach (string key in "etc str characters bats skills stat catchers item shop upgrade trait random episode cardDic batDic catcherDic timeQuest international".Split(' '))
			Assert.True(db.GetData(key).Count > 0, key);
		// chaJson is the same node object as the characters table, not a copy.
		Assert.Same(db.chaJson, db.GetData("characters"));
		Assert.Equal("_en", DMAssetManager.language_code);
		Assert.Equal("Hong Gildong", db.GetData("characters/h00/name").Value);
		Assert.Equal("홈런", db.GetData("str/homerun").Value);
		// Under market google the first gold offer is 1200; the aos and onestore cases of the
		// theory below read 1000.
		Assert.Equal("1200", db.GetData("shop/gold/0/count").Value);
		Assert.False(db.GetData("trait").AsObject.ContainsKey("buy07"));
		Assert.True(db.GetData("trait").AsObject.ContainsKey("buy01"));
		// The international table is indexed by numbered entries, then by sub-entry, with a stage
		// list inside each sub-entry.
		Assert.Equal("true", db.GetData("international/0/pro/pro").Value);
		Assert.Equal("stage01", db.GetData("international/0/0/stages/0").Value);
		Assert.Equal("stage04", db.GetData("international/1/1/stages/0").Value);
		Assert.Equal("en", DMObject.langCode);
		Assert.Equal("Fonts/en", DMObject.langPath["en"].Value);
	}

	/// <summary>
	/// ko gives an empty language code and the Korean character names. fr is read as English with
	/// code _en. The two non-google markets both give shop count 1000.
	/// </summary>
	[Theory]
	[InlineData("ko", "aos", "", "홍길동", "1000")]
	[InlineData("fr", "", "_en", "Hong Gildong", "1000")]
	[InlineData("en", "onestore", "_en", "Hong Gildong", "1000")]
	public void LanguageAndMarketRules(string language, string market, string code, string name, string shopGold)
	{
		Load(language, market);
		Assert.Equal(code, DMAssetManager.language_code);
		Assert.Equal(name, db.GetData("characters/h00/name").Value);
		Assert.Equal(shopGold, db.GetData("shop/gold/0/count").Value);
	}

	/// <summary>
	/// Runs Program's private static LoadTables through reflection with the given command-line
	/// arguments and returns what it printed. No user node is seeded here, so the printed profile
	/// is whatever LoadTables loads. Console.Out is restored in finally even when the invoked
	/// method throws, so later tests never write into this StringWriter.
	/// </summary>
	static string StartsTables(params string[] args)
	{
		World.Fresh();
		Tables.rootJson = new JSONClass();
		Tables.rootJson["platform"]["language"] = "en";
		Tables.rootJson["platform"]["market"] = "google";
		StringWriter output = new StringWriter();
		TextWriter was = Console.Out;
		Console.SetOut(output);
		try
		{
			typeof(Program).GetMethod("LoadTables", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
		}
		finally
		{
			Console.SetOut(was);
		}
		return output.ToString();
	}

	[Fact]
	public void TheStartPutsTheProfileLoadsTheTablesAndPrintsThem()
	{
		string output = StartsTables();
		Assert.Contains("user: Slugger, level 2, gold 1000, athlete h00 \"Hong Gildong\"", output);
		Assert.Contains("user stats: power 365, impact 300, force 235, pitch 350; impact speed 1.258", output);
		Assert.Equal("h01", PlayerData.enemy.athilte["id"].Value);

		// An athlete id that the tables lack is read as h00.
		string profile = Path.Combine(Engine.persistentDataPath, "profile.json");
		// Copies the stock profile with every "h00" changed to "h77", an id the character table
		// lacks, and passes the copy through --profile.
		File.WriteAllText(profile, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "user.json")).Replace("\"h00\"", "\"h77\""));
		Assert.Contains("athlete h00 \"Hong Gildong\"", StartsTables("--profile", profile));
	}

	[Fact]
	public void ValuesByPath()
	{
		// SetData creates the missing game and score objects along the path.
		db.SetData("game/score/home", "3");
		Assert.Equal("3", db.GetData("game/score/home").Value);
		db.SetData("user/episode/0/2", "true");
		Assert.Equal("true", db.GetData("user/episode/0/2").Value);
		// A missing object key gives null, but a non-numeric segment into an array throws
		// FormatException instead.
		Assert.Null(db.GetData("user/none"));
		Assert.Throws<FormatException>(() => db.GetData("user/episode/0/x"));
		db.SetData("game/node", JSONNode.Parse("""{"a":"1"}"""));
		Assert.Equal("1", S("/DB/game/node/a"));

		// A second FSM reads "" for the same /JS path, so /JS values are kept per FSM.
		Fsm other = new GameObject("other").AddComponent<PlayMakerFSM>().Fsm;
		Assert.True(JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/a/b", "v"));
		Assert.Equal("v", S("/JS/a/b"));
		Assert.Equal("", JsonPlaymaker.GetStringFromKey("/JS/a/b", other));
		Assert.Equal("plain", S("plain"));
		Assert.False(JsonPlaymaker.SetStringFromKey(pm.Fsm, "plain", "v"));
		// A path ending in ".value" follows the path stored as a string. /JS/path holds
		// "/DB/user/nickname", so reading it gives the nickname and writing it changes the
		// nickname in the table.
		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/path", "/DB/user/nickname");
		Assert.Equal("Slugger", S("/JS/path.value"));
		Assert.True(JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/path.value", "Ace"));
		Assert.Equal("Ace", db.GetData("user/nickname").Value);
		Assert.Same(Tables.rootJson, J("/DB"));
		// Going up 2 levels from /DB/user/characters/0 passes characters and lands on user.
		Assert.Same(db.GetData("user"), JsonPlaymaker.GetJsonParentFromKey("/DB/user/characters/0", 2, pm.Fsm));
		// Index 1 picks the second key of the user object in document order: id comes first,
		// nickname second.
		Assert.Equal("nickname", JsonPlaymaker.GetJsonKey("/DB/user", 1, pm.Fsm));
		// Removing array element 0 shrinks episode 0 from three entries to two.
		JsonPlaymaker.RemoveFromKey("/DB/user/episode/0/0", pm.Fsm);
		Assert.Equal(2, db.GetData("user/episode/0").Count);
		JsonPlaymaker.RemoveFromKey("/JS/a/b", pm.Fsm);
		Assert.False(J("/JS/a").AsObject.ContainsKey("b"));

		Run<JsGetString>(a => { a.jsValue = "/DB/user/gold"; a.storeJs = "/JS/gold"; });
		Assert.Equal("1000", S("/JS/gold"));
		// With exit the stored /JS/gold reads empty afterwards, and /JS/a, which still existed
		// before, is gone as well.
		Run<JsGetString>(a => { a.jsValue = "/DB/user/gold"; a.storeJs = "/JS/gold"; }, exit: true);
		Assert.Equal("", S("/JS/gold"));
		Assert.Null(J("/JS/a"));
	}

	/// <summary>
	/// Cases against upgrade/characters: level 1 starts at 100 and level 2 at 250. So 175 is level
	/// 1 with remainder 175 - 100 = 75 and ratio 75 / 150 = 0.5. Below level 1, 99 reports
	/// remainder 0 but ratio 99 / 100. From 700, level 4, the ratio stays 1 while the remainder
	/// keeps growing (800 gives 100).
	/// </summary>
	[Theory]
	[InlineData(99, 0, 0, 0.99f)]
	[InlineData(100, 1, 0, 0f)]
	[InlineData(175, 1, 75, 0.5f)]
	[InlineData(700, 4, 0, 1f)]
	[InlineData(800, 4, 100, 1f)]
	public void LevelFromExperience(int exp, int lv, int remainder, float ratio)
	{
		JSONClass table = db.GetData("upgrade/characters").AsObject;
		Assert.Equal(lv, Tables.GetLv(table, exp));
		Assert.Equal(remainder, Tables.GetRemainderExp(table, exp));
		Assert.Equal(ratio, Tables.GetRemainderRatio(table, exp), 3);
	}

	[Fact]
	public void ExperienceFromLevelAndTheLevelActions()
	{
		JSONClass table = db.GetData("upgrade/characters").AsObject;
		// GetExp(0) is 100, the start of level 1. A level past the table, 9, gives the top value
		// 700.
		Assert.Equal(100, Tables.GetExp(table, 0));
		Assert.Equal(450, Tables.GetExp(table, 2));
		Assert.Equal(700, Tables.GetExp(table, 9));
		// With keys 1 and 5, level 0 lies below the first key and gives null, while level 9 gets
		// key 5's node.
		Assert.Null(Tables.GetExpNode(JSONNode.Parse("""{"1":"10","5":"20"}""").AsObject, 0));
		Assert.Equal("20", Tables.GetExpNode(JSONNode.Parse("""{"1":"10","5":"20"}""").AsObject, 9).Value);

		// 175 gives level 1 at ratio 0.5. 900 is past the top and is capped at level 4 with ratio
		// 1.
		Run<FB2_Exp2Level>(a => a.expJs = "175");
		Assert.Equal("1", S("/JS/lv"));
		Assert.Equal("0.5", S("/JS/ratio"));
		Run<FB2_Exp2Level>(a => a.expJs = "900");
		Assert.Equal("4", S("/JS/lv"));
		Assert.Equal("1", S("/JS/ratio"));
		// The level-2 experience, 450, is written to /JS/lv too.
		Run<FB2_Level2Exp>(a => a.lvJs = "2");
		Assert.Equal("450", S("/JS/lv"));
		// Level 1 finds a node in the table and sends nothing; level -1 finds none and sends
		// nullEvent.
		Run<FB2_Level2Node>(a => { a.expTableJs = "/DB/upgrade/character/2"; a.lvJs = "1"; a.storeJs = "/JS/node"; a.nullEvent = E("none"); });
		Assert.Equal("200", S("/JS/node/gold"));
		Assert.Null(Sent);
		Run<FB2_Level2Node>(a => { a.expTableJs = "/DB/upgrade/character/2"; a.lvJs = "-1"; a.nullEvent = E("none"); });
		Assert.Equal("none", Sent);
		Run<JsExpTable>(a => { a.jsExp = "175"; a.jsExpTable = "/DB/upgrade/characters"; a.storeCurrentExp = "/JS/cur"; a.storeMaxExp = "/JS/max"; });
		Assert.Equal("75", S("/JS/cur"));
		Assert.Equal("150", S("/JS/max"));
		// jsCurrentExp overrides jsExp: 300 lies in level 2 (250 to 450), giving 300 - 250 = 50
		// out of a span of 200.
		Run<JsExpTable>(a => { a.jsExp = "175"; a.jsCurrentExp = "300"; a.jsExpTable = "/DB/upgrade/characters"; a.storeCurrentExp = "/JS/cur"; a.storeMaxExp = "/JS/max"; });
		Assert.Equal("50 200", S("/JS/cur") + " " + S("/JS/max"));
		// With isTotalExp the raw experience and the table's top value 700 are stored instead of
		// in-level numbers.
		Run<JsExpTable>(a => { a.jsExp = "175"; a.jsExpTable = "/DB/upgrade/characters"; a.isTotalExp = true; a.storeCurrentExp = "/JS/cur"; a.storeMaxExp = "/JS/max"; });
		Assert.Equal("175", S("/JS/cur"));
		Assert.Equal("700", S("/JS/max"));
	}

	[Fact]
	public void SkillsByNameAndType()
	{
		Assert.Equal("Curve", db.GetSkill("curve", Tables.eSkillType.pitching)["name"].Value);
		// fireball is only found under the type name "pitchingSpecial"; without a type,
		// homerunSwing is still found.
		Assert.Null(db.GetSkill("fireball", Tables.eSkillType.pitching));
		Assert.Equal("Fireball", db.GetSkill("fireball", "pitchingSpecial")["name"].Value);
		Assert.Equal("Home run swing", db.GetSkill("homerunSwing")["name"].Value);
		Assert.Null(db.GetSkill("none"));

		Run<FB2_Key2SkillInfo>(a => a.skillKeyJs = "/DB/characters/h00/skills");
		Assert.Equal("Fastball", S("/JS/skillInfo/name"));
		// An index past h00's two skills still yields the first skill's info.
		Run<FB2_Key2SkillInfo>(a => { a.skillKeyJs = "/DB/characters/h00/skills"; a.index = 9; });
		Assert.Equal("Fastball", S("/JS/skillInfo/name"));

		// Levels: fastball 40 + 5; curve 0.5 x the pitch "skill" stat (20..100 over pitch 350/999) + 2.
		Run<FB2GetCardSkill>(a => { a.playerJs = "/DB/user"; a.keys = Strs("lv"); a.formats = Strs("Lv.{0}"); a.storeJs = "/JS/skills"; });
		Assert.Equal("fastball", S("/JS/skills/0/key"));
		Assert.Equal("Lv.46", S("/JS/skills/0/lv"));
		Assert.Equal("Lv.27", S("/JS/skills/1/lv"));
		Assert.Equal("slider", S("/JS/skills/2/key"));
		Assert.Equal("false", S("/JS/skills/3"));
		// maxArray 1 cuts the battingSpecial list to one entry, and the entry has lv and name even
		// with no keys given.
		Run<FB2GetCardSkill>(a => { a.playerJs = "/DB/user"; a.skillTypeJs = "battingSpecial"; a.keys = Strs(); a.maxArray = 1; a.storeJs = "/JS/bat"; });
		Assert.Equal("2", S("/JS/bat/0/lv"));
		Assert.Equal("Home run swing", S("/JS/bat/0/name"));
		Assert.Equal(1, J("/JS/bat").Count);
	}

	[Fact]
	public void FiltersSendTheEventForAMatchAndForNone()
	{
		// WhereIs needs every listed field to equal one of its values: h01 meets grade 2 or 3 and
		// hand left, h00 does not.
		Assert.True(db.WhereIs(db.GetData("characters/h01").AsObject, JSONNode.Parse("""{"grade":["2","3"],"hand":["left"]}""").AsObject));
		Assert.False(db.WhereIs(db.GetData("characters/h00").AsObject, JSONNode.Parse("""{"grade":["2","3"],"hand":["left"]}""").AsObject));

		Put("/JS/list", """[{"n":"1"},{"n":"5"},{"n":"9"}]""");
		Run<JsQuery>(a => { a.jsNode = "/JS/list"; a.keyJs = "n"; a.valueJs = "4"; a.compare = DMData.eCompare.GreaterThan; a.storeArrayJs = "/JS/big"; });
		Assert.Equal("""[{"n":"5"},{"n":"9"}]""", J("/JS/big").ToString());
		// An empty keyJs compares the entries' own values, so the two "true" items are kept.
		Run<JsQuery>(a => { a.jsNode = "/DB/user/item"; a.keyJs = ""; a.valueJs = "true"; a.storeArrayJs = "/JS/on"; });
		Assert.Equal(2, J("/JS/on").Count);
		// A missing source node stores an empty array, replacing the two entries stored before.
		Run<JsQuery>(a => { a.jsNode = "/DB/none"; a.keyJs = ""; a.valueJs = "true"; a.storeArrayJs = "/JS/on"; });
		Assert.Equal(0, J("/JS/on").Count);

		// The flag is stored as "True", the capitalised form of a .NET bool.
		Run<JsFindKey>(a => { a.jsNode = "/DB/user"; a.valueJs = "gold"; a.storeJs = "/JS/has"; a.isFind = E("find"); a.isNotFind = E("miss"); });
		Assert.Equal("find", Sent);
		Assert.Equal("True", S("/JS/has"));
		Run<JsFindKey>(a => { a.jsNode = "/DB/user/none"; a.valueJs = "gold"; a.isFind = E("find"); a.isNotFind = E("miss"); });
		Assert.Equal("miss", Sent);

		Put("/JS/arr", """["a","b"]""");
		Run<JsArrayFind>(a => { a.jsArray = "/JS/arr"; a.valueJs = "b"; a.storeIndexJs = "/JS/i"; a.isFind = E("find"); a.isNotFind = E("miss"); });
		Assert.Equal("find", Sent);
		Assert.Equal("1", S("/JS/i"));
		// When nothing matches, miss is sent and -1 is stored as the index.
		Run<JsArrayFind>(a => { a.jsArray = "/JS/arr"; a.valueJs = "z"; a.storeIndexJs = "/JS/i"; a.isFind = E("find"); a.isNotFind = E("miss"); });
		Assert.Equal("miss", Sent);
		Assert.Equal("-1", S("/JS/i"));

		// The profile's slot 1 holds h01 and bat01, while its only catcher is c00, so the c01
		// condition below fails.
		Put("/JS/cond", """{"athlete":{"id":["h01"]},"bat":{"id":["bat01"]}}""");
		Run<FB2CardConditionTest>(a => { a.valueJs = "/JS/cond"; a.successEvent = E("yes"); a.failedEvent = E("no"); });
		Assert.Equal("yes", Sent);
		Put("/JS/cond", """{"athlete":{"grade":["3"]},"catcher":{"id":["c01"]}}""");
		Run<FB2CardConditionTest>(a => { a.valueJs = "/JS/cond"; a.successEvent = E("yes"); a.failedEvent = E("no"); });
		Assert.Equal("no", Sent);
	}

	/// <summary>
	/// The where names are matched as spelled. The case passes when the key's value meets the
	/// condition with any listed value: 1000 &gt;= 2000 fails but 1000 &gt;= 1000 passes.
	/// </summary>
	[Theory]
	[InlineData("1000", """["500"]""", "greateThen", "yes")]
	[InlineData("1000", """["1000"]""", "lessThen", "no")]
	[InlineData("1000", """["2000","1000"]""", "greateEqualThen", "yes")]
	[InlineData("1000", """["900"]""", "lessEqualThen", "no")]
	[InlineData("true", """["false","true"]""", "equal", "yes")]
	[InlineData("abc", """["x"]""", "equal", "no")]
	[InlineData(null, """[]""", "equal", "yes")]
	public void MissionWhereRules(string key, string values, string where, string sent)
	{
		if (key != null)
		{
			JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/k", key);
			Put("/JS/rule", "{\"key\":\"/JS/k\",\"where\":\"" + where + "\",\"value\":" + values + "}");
		}
		// When key is null, whereJs points at /DB/rule, which does not exist, and isTrue is sent.
		Run<FB2MissionWhereTest>(a => { a.whereJs = "/DB/rule"; if (key != null) a.whereJs = "/JS/rule"; a.isTrue = E("yes"); a.isFalse = E("no"); });
		Assert.Equal(sent, Sent);
	}
}
