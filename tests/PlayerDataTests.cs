/*
 * Tests PlayerData and Trait against the table data that TablesWorld provides, through the user
 * node of Tables.rootJson. They cover swapping unknown ids for defaults, summed stats and values
 * derived from them, skill levels, ReplaceData, and Trait's where-rules and ability application.
 */
using DMSimpleJSON;
using Xunit;

public class PlayerDataTests : TablesWorld
{
	/// <summary>
	/// The user node is read from rootJson on every access, so edits here change the same data that
	/// PlayerData reads, even after construction.
	/// </summary>
	JSONNode user
	{
		get { return Tables.rootJson["user"]; }
	}

	[Fact]
	public void UpdateDataSwapsUnknownIdsForTheDefaults()
	{
		user["characters"]["0"]["id"] = "h99";
		user["bats"]["0"]["id"] = "bat99";
		user["catchers"]["0"]["id"] = "c99";
		PlayerData p = new PlayerData(user);
		Assert.Equal("h00", user["characters"]["0"]["id"].Value);
		Assert.Equal("bat01", p.batData["id"].Value);
		Assert.Equal("c00", p.catcherData["id"].Value);
		Assert.Same(user["bats"]["0"], p.batData);

		// Without a bat key neither the bat nor the character id is resolved.
		user["characters"]["0"].Remove("bat");
		user["characters"]["0"]["id"] = "h99";
		// With no bat key, batData is null and the unknown character id is left as it stands.
		Assert.Null(new PlayerData(user).batData);
		Assert.Equal("h99", user["characters"]["0"]["id"].Value);
	}

	[Fact]
	public void StatsSumTheTablesAndTheOwnedExtras()
	{
		PlayerData p = new PlayerData(user);
		// power: h00 300 + bat01 50 + owned 10 + 5; pitch: 280 + 0 + 20 + 0 + c00 40 + 10.
		Assert.Equal(365, p.GetStat(PlayerData.eStat.power));
		Assert.Equal(300, p.GetStat(PlayerData.eStat.impact));
		Assert.Equal(235, p.GetStat(PlayerData.eStat.force));
		Assert.Equal(350, p.GetStat(PlayerData.eStat.pitch));
		// Velocity is 30 + 30 × power / 999; power 365 gives about 40.96.
		Assert.Equal(30 + 30 * 365 / 999f, p.GetStat(PlayerData.eStat.power, "velocity"), 4);
		// Diameter is 0.3 − 0.1 × 350 / 999, about 0.265; a stat with no diameter entry gives 0.
		Assert.Equal(0.3f - 0.1f * 350 / 999f, p.GetStat("pitch", "diameter"), 4);
		Assert.Equal(0f, p.GetStat("luck", "diameter"));
		// speed: impact/power = 300/365 is past ratio[1] 0.5, so the upper segment 1..1.4.
		Assert.Equal(1f + 0.4f * (300 / 365f - 0.5f) / 0.5f, p.GetStat(PlayerData.eStat.impact, "speed"), 4);
		// Setting the owned impact extra to -155 brings impact to 140; 140 / 365, about 0.38,
		// falls below 0.5, so the lower segment 0.6 to 1 gives about 0.907.
		user["characters"]["0"]["stat"][1] = "-155";
		Assert.Equal(0.6f + 0.4f * (140 / 365f) / 0.5f, p.GetStat(PlayerData.eStat.impact, "speed"), 4);

		// An unknown catcher entry is swapped for c00, with no owned extras.
		user["catcher"] = "9";
		// 340 is the 350 above without the owned +10, since the substituted c00 brings no extras.
		Assert.Equal(340, new PlayerData(user).GetStat(PlayerData.eStat.pitch));
	}

	[Fact]
	public void SkillsFromTheTableTheOwnedLevelsAndTheBat()
	{
		PlayerData p = new PlayerData(user);
		Assert.Equal(45, p.GetSkill("fastball"));
		// 80 × 350 / 999 is about 28.03, plus 20 gives 48.03; curve is 0.5 × that, truncated to
		// 24, plus 2, giving 26, and slider is 0.3 × 48.03, truncated to 14.
		Assert.Equal((int)(0.5f * (20 + 80 * 350 / 999f)) + 2, p.GetSkill("curve"));
		Assert.Equal((int)(0.3f * (20 + 80 * 350 / 999f)), p.GetSkill("slider"));
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // comma decimals
		try { Assert.Equal((int)(0.3f * (20 + 80 * 350 / 999f)), p.GetSkill("slider")); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		user["characters"]["0"]["skills"]["fork"] = "10";
		// An owned level for a skill the table lacks still gives 0.
		Assert.Equal(0, p.GetSkill("fork"));
		user["characters"]["0"]["skills"]["fastball"] = "70";
		Assert.Equal(98, p.GetSkill("fastball"));
		Assert.Equal(1, p.GetSpecialSkill("homerunSwing"));
		// The keys come in the order the table and the bat list them.
		Assert.Equal(new[] { "fastball", "curve", "slider", "fireball" }, p.GetSkills().Dict.Keys);

		// Switching to athlete 1 brings bat02, copies the gold, drops homerunSwing and lowers
		// power to 360.
		p.ReplaceData(JSONNode.Parse("""{"athlete":"1","gold":"5"}"""));
		Assert.Equal("bat02", p.batData["id"].Value);
		Assert.Equal("5", user["gold"].Value);
		Assert.Equal(0, p.GetSpecialSkill("homerunSwing"));
		Assert.Equal(280 + 80, p.GetStat(PlayerData.eStat.power));
	}

	static readonly string Play = """{"lv":"4","power":"10","skills":{"fastball":"3","curve":"0"},"mult":{"a":"1","b":"2"}}""";

	/// <summary>
	/// Each rule is an operator and operand(s). Every rule must pass, and an empty object passes. A
	/// bare value or a missing operand fails. For the skills object, greaterThan 2 passes and
	/// greaterThan 3 fails, with 3 as its highest child.
	/// </summary>
	[Theory]
	[InlineData("""{"lv":["equal","4"]}""", true)]
	[InlineData("""{"lv":["greaterThan","5"]}""", false)]
	[InlineData("""{"lv":["lessThan","5","1"]}""", true)]
	[InlineData("""{"lv":["equal",["1","1","3"]]}""", true)]
	[InlineData("""{"lv":["equal",["power","-2","3"]]}""", true)]
	[InlineData("""{"lv":["lessThan",["power","0.5","-20"]]}""", false)]
	[InlineData("""{"skills":["greaterThan","2"]}""", true)]
	[InlineData("""{"skills":["greaterThan","3"]}""", false)]
	[InlineData("""{"lv":["equal","4"],"power":["lessThan","10"]}""", false)]
	[InlineData("""{"lv":"4"}""", false)]
	[InlineData("""{"lv":["equal"]}""", false)]
	[InlineData("""{}""", true)]
	public void TraitWhereRules(string where, bool pass)
	{
		Assert.Equal(pass, Trait.CheckWhere(JSONNode.Parse(Play).AsObject, JSONNode.Parse(where).AsObject));
	}

	[Fact]
	public void TraitAbilityAddsToValuesAndToEveryChild()
	{
		JSONClass play = JSONNode.Parse(Play).AsObject;
		// Key and amount pairs: power 10 + 5 = 15, each child of mult gains 1, lv 4 + 0.5 = 4.5,
		// and the slash path "new/x" creates a nested key holding 2.
		Trait.ApplyAbility(play, JSONNode.Parse("""["power","5","mult","1","lv","0.5","new/x","2"]""").AsArray);
		Assert.Equal("15", play["power"].Value);
		Assert.Equal("""{"a":"2","b":"3"}""", play["mult"].ToString());
		Assert.Equal("4.5", play["lv"].Value);
		Assert.Equal("2", play["new"]["x"].Value);
	}
}
