/*
 * Runs Program.Main end to end with --data set to a fresh directory, captures console output and
 * requires exit code 0. The tests check printed lines for three cases. Prefs saved by one run are
 * printed by the next. A patch served by a local StaticServer stays in use on later runs until a
 * different --version is given. An edited profile passed with --profile is used.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DMSimpleJSON;
using Xunit;

public class StartTests
{
	static string Run(string data, params string[] options)
	{
		StringWriter output = new StringWriter();
		TextWriter was = Console.Out;
		// Console.Out is restored in finally so a failing Main does not leave later output
		// captured.
		Console.SetOut(output);
		try
		{
			Assert.Equal(0, Program.Main(new[] { "--data", data }.Concat(options).ToArray()));
		}
		finally
		{
			Console.SetOut(was);
		}
		return output.ToString();
	}

	[Fact]
	public void ASecondRunPrintsThePrefsTheFirstSaved()
	{
		string data = World.Fresh();
		Assert.Contains("option/vibration=(none)", Run(data));
		// Passing the same directory back keeps the files the first run saved there.
		World.Fresh(data);
		Assert.Contains("prefs from the last run: option/vibration=true option/battingControlB=true", Run(data));
	}

	[Fact]
	public void APatchIsReadByLaterRunsUntilANewVersion()
	{
		string dir = World.Fresh();
		JSONNode list = JSONNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "assets", "DMAssetList.json")));
		// The served group list differs from the bundled one only in the shop table's crc.
		list["assets/common/tables/shop_google.json"]["crc"] = "2";
		using (StaticServer server = new StaticServer())
		{
			server.files["DMGroupList.bytes"] = Encoding.UTF8.GetBytes(list.ToString());
			server.files["tables"] = PatchTests.Group("assets/common/tables/shop_google.json", Encoding.UTF8.GetBytes("{\"gold\":{\"0\":{\"count\":\"999\"}}}"));
			Assert.Contains("shop for market google: 999 gold", Run(dir, "--patch-url", server.url));
		}
		World.Fresh(dir);
		// With no patch url, the patched 999 is still read from the data directory.
		Assert.Contains("shop for market google: 999 gold", Run(dir));
		World.Fresh(dir);
		// Giving a new version brings back the bundled 1200.
		Assert.Contains("shop for market google: 1200 gold", Run(dir, "--version", "2.0.0"));
	}

	[Fact]
	public void TheStartRunsOnAnotherProfile()
	{
		string dir = World.Fresh();
		JSONNode user = JSONNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "user.json")));
		// The edited copy changes the athlete, a slider skill and a catcher id before it is saved
		// to profile.json.
		user["athlete"] = "1";
		user["characters"]["1"]["skills"]["slider"] = "3";
		user["catchers"]["0"]["id"] = "c99";
		File.WriteAllText(Path.Combine(dir, "profile.json"), user.ToString());
		string output = Run(dir, "--profile", Path.Combine(dir, "profile.json"));
		Assert.Contains("athlete h01 \"Kim Younghee\"", output);
		Assert.Contains("skill menu slider, selected slider", output);
		Assert.Contains("judgment of where it landed: ", output);
	}
}
