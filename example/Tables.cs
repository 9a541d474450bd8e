// The start's step for the tables: the game server's reply (its stand-in, stubs/GameServer/*.json,
// copied beside the program, or the profile that --profile names) is put at /DB/user and /DB/enemy, then Tables.instance loads every
// table for the platform's language and market, and what the tables and the profile show is printed.
using System;
using System.IO;
using DMSimpleJSON;

public static partial class Program
{
	static partial void LoadTables(string[] args)
	{
		string server = Path.Combine(AppContext.BaseDirectory, "GameServer");
		Tables.rootJson["user"] = JSONNode.Parse(File.ReadAllText(Option(args, "--profile", Path.Combine(server, "user.json"))));
		Tables.rootJson["enemy"] = JSONNode.Parse(File.ReadAllText(Path.Combine(server, "enemy.json")));
		Tables tables = Tables.instance;

		// PlayerData swaps an athlete id that the tables lack for the default.
		PlayerData user = PlayerData.user;
		string chaId = user.athilte["id"].Value;
		Console.WriteLine("tables: language " + Tables.rootJson["platform"]["language"].Value + " (code " + DMAssetManager.language_code
			+ "), shop for market " + Tables.rootJson["platform"]["market"].Value + ": " + tables.GetData("shop/gold/0/count").Value + " gold");
		Console.WriteLine("user: " + tables.GetData("user/nickname").Value + ", level " + Tables.GetLv(tables.GetData("upgrade/user").AsObject, tables.GetData("user/exp").AsInt)
			+ ", gold " + tables.GetData("user/gold").Value + ", athlete " + chaId + " \"" + tables.GetData("characters/" + chaId + "/name").Value + "\""
			+ ", skill fastball \"" + tables.GetData("skills/pitching/fastball/name").Value + "\"");

		Console.WriteLine("user stats: power " + user.GetStat(PlayerData.eStat.power) + ", impact " + user.GetStat(PlayerData.eStat.impact)
			+ ", force " + user.GetStat(PlayerData.eStat.force) + ", pitch " + user.GetStat(PlayerData.eStat.pitch)
			+ "; impact speed " + user.GetStat(PlayerData.eStat.impact, "speed").ToString("0.###")
			+ ", fastball level " + user.GetSkill("fastball"));
	}
}
