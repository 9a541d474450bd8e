/*
 * Tests the patch download flow against a local StaticServer. The helpers build two kinds of
 * input: group files (a count, then for each file a one-byte name length, the name, an int length
 * and the data) and DMCompress payloads. Manager rebuilds the asset manager and points the
 * DMPatchManager singleton at a URL. Check steps the world until PatchList reports a size and
 * group count or an error. The tests cover a full check, download and save, an unreachable server,
 * rejected file names, and the reset of patch records on a new client version.
 */
using System;
using System.IO;
using System.Text;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

public class PatchTests
{
	/// <summary>A group file as the patch server serves it: count, then name, length and data a file.</summary>
	public static byte[] Group(params object[] nameAndData)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		// BinaryWriter writes ints as four little-endian bytes, and the count is the number of
		// pairs, so Group("a", bytes) writes 1.
		w.Write(nameAndData.Length / 2);
		for (int i = 0; i < nameAndData.Length; i += 2)
		{
			byte[] name = Encoding.UTF8.GetBytes((string)nameAndData[i]);
			byte[] data = (byte[])nameAndData[i + 1];
			// The name length takes a single byte, unlike the data length, which is a full int.
			w.Write((byte)name.Length);
			w.Write(name);
			w.Write(data.Length);
			w.Write(data);
		}
		return ms.ToArray();
	}

	/// <summary>A prefab/fbx/mat payload: bundle length, JSON length, bundle, JSON.</summary>
	static byte[] BundleAndJson(string bundle, string json)
	{
		byte[] b = Encoding.UTF8.GetBytes(bundle), j = Encoding.UTF8.GetBytes(json);
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(b.Length);
		w.Write(j.Length);
		w.Write(b);
		w.Write(j);
		return ms.ToArray();
	}

	/// <summary>The bytes in the "DMCompress" container, as DMFile writes it (over 512 bytes).</summary>
	static byte[] Compressed(string dir, byte[] data)
	{
		// Callers pad their data with 600 spaces so it passes the 512-byte size that the summary
		// names.
		string file = Path.Combine(dir, "packed.tmp");
		DMFile.WriteCompressAllBytes(file, data);
		return File.ReadAllBytes(file);
	}

	static DMPatchManager Manager(string url)
	{
		FB2Resources.assetMng.ReBuild(false);
		DMPatchManager patch = DMPatchManager.instance;
		patch.patchUrl = url;
		return patch;
	}

	static string Check(DMPatchManager patch, out int size, out int groups)
	{
		// The -1 sentinels show whether the success callback ran; after an error the size stays
		// -1, as the net-error test asserts.
		int s = -1, g = -1;
		string error = null;
		patch.PatchList((a, b) => { s = a; g = b; }, e => error = e);
		World.StepUntil(() => s >= 0 || error != null);
		size = s;
		groups = g;
		return error;
	}

	/// <summary>
	/// Two listed files with group sizes 120 and 300, so a fresh check reports 420 bytes in 2
	/// groups.
	/// </summary>
	const string List = "{\"assets/common/tables/etc.json\":{\"guid\":\"tbl_etc\",\"crc\":\"7\",\"type\":\"json\",\"group\":\"gTables\",\"groupSize\":\"120\"},"
		+ "\"assets/ui/logo.prefab\":{\"guid\":\"ui_logo\",\"crc\":\"3\",\"crcJson\":\"4\",\"type\":\"prefab\",\"group\":\"gUi\",\"groupSize\":\"300\"}}";

	[Fact]
	public void APatchIsCheckedDownloadedAndThenFoundComplete()
	{
		string dir = World.Fresh();
		using (StaticServer server = new StaticServer())
		{
			server.files["DMGroupList.bytes"] = Compressed(dir, Encoding.UTF8.GetBytes(List + new string(' ', 600)));
			server.files["gTables"] = Group("assets/common/tables/etc.json", Encoding.UTF8.GetBytes("{\"translation\":{\"default\":\"_fr\"}}"));
			server.files["gUi"] = Group("assets/ui/logo.prefab", Compressed(dir, BundleAndJson("{\"name\":\"Logo\"}" + new string(' ', 600), "{\"textures\":{}}")));

			DMPatchManager patch = Manager(server.url);
			int size, groups;
			Assert.Null(Check(patch, out size, out groups));
			Assert.Equal(420, size);
			Assert.Equal(2, groups);

			int done = -1, count = -1;
			patch.Patch((a, b) => { done = a; count = b; }, e => Assert.Fail(e));
			World.StepUntil(() => count >= 0 && done >= count);
			Assert.Equal(2, done);
			// The database save needs one engine step before the files below are read.
			patch.PatchDBSave(true);
			Engine.Step();

			Assert.Equal("{\"translation\":{\"default\":\"_fr\"}}", File.ReadAllText(Path.Combine(dir, "tbl_etc")));
			// Trim removes the space padding that went into the compressed bundle.
			Assert.Equal("{\"name\":\"Logo\"}", File.ReadAllText(Path.Combine(dir, "ui_logo")).Trim());
			Assert.Equal("{\"textures\":{}}", File.ReadAllText(Path.Combine(dir, "ui_logo.json")));
			JSONNode db = JSONNode.Parse(File.ReadAllText(Path.Combine(dir, "PatchDB.json")));
			Assert.Equal(7, db["crc:tbl_etc"].AsInt);
			Assert.Equal(4, db["crcJson:ui_logo"].AsInt);
			JSONNode isPatch = JSONNode.Parse(File.ReadAllText(Path.Combine(dir, "PatchIs.json")));
			Assert.True(isPatch["ui_logo.json"].AsBool);
			Assert.Equal("_fr", FB2Resources.assetMng.LoadAssetJson("tbl_etc")["translation"]["default"].Value);
			Assert.Equal("Logo", FB2Resources.assetMng.LoadAsset<DMAssetObject>("Assets/UI/logo.prefab").gameObject.name);

			// A new manager over the same server finds nothing left to fetch: 0 bytes, 0 groups.
			Assert.Null(Check(Manager(server.url), out size, out groups));
			Assert.Equal(0, size);
			Assert.Equal(0, groups);
		}
	}

	[Fact]
	public void AnUnreachableServerEndsInANetError()
	{
		World.Fresh();
		int size, groups;
		// FreePort supplies a port with no listener, so the request itself fails.
		string error = Check(Manager("http://127.0.0.1:" + StaticServer.FreePort() + "/"), out size, out groups);
		Assert.StartsWith("NetError:", error);
		Assert.Equal(-1, size);
	}

	[Theory]
	[InlineData("assets/evil.txt")]
	[InlineData("assets/unlisted.txt")]
	public void AFileNameThatEscapesTheFolderOrIsNotListedIsAWriteError(string fileName)
	{
		string dir = World.Fresh();
		using (StaticServer server = new StaticServer())
		{
			// The only listed guid is "../evil", which points above the patch folder; the group
			// carries either that listed name or a name not in the list.
			server.files["DMGroupList.bytes"] = Encoding.UTF8.GetBytes("{\"assets/evil.txt\":{\"guid\":\"../evil\",\"crc\":\"1\",\"type\":\"txt\",\"group\":\"gEvil\",\"groupSize\":\"5\"}}");
			server.files["gEvil"] = Group(fileName, Encoding.UTF8.GetBytes("boom"));
			DMPatchManager patch = Manager(server.url);
			int size, groups;
			Check(patch, out size, out groups);
			string error = null;
			patch.Patch((a, b) => { }, e => error = e);
			World.StepUntil(() => error != null);
			Assert.Equal("WriteError", error);
			// No file may appear in the parent folder, where the "../" guid would have led.
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(dir), "evil")));
		}
	}

	[Fact]
	public void ANewClientVersionResetsThePatchRecords()
	{
		string dir = World.Fresh();
		// A stale asset list, a recorded version 1.0 and a crc record of 99, against a table
		// version of 2.0; building the manager below sees the mismatch.
		File.WriteAllText(Path.Combine(dir, "DMAssetList.json"), List);
		DMDataPrefs.SetString("clientVersion", "1.0");
		DMDataPrefs.SetInt("crc:tbl_etc", 99);
		Tables.rootJson["platform"]["version"] = "2.0";
		Manager("http://127.0.0.1:1/");

		Assert.False(File.Exists(Path.Combine(dir, "DMAssetList.json")));
		Assert.False(DMDataPrefs.HasKey("crc:tbl_etc"));
		Assert.Equal("2.0", DMDataPrefs.GetString("clientVersion"));
		Assert.Equal("false", Tables.rootJson["platform"]["initClient"].Value);
		JSONNode db = JSONNode.Parse(File.ReadAllText(Path.Combine(dir, "PatchDB.json")));
		// The written PatchDB holds 1 for tbl_etc, not the stale 99.
		Assert.Equal(1, db["crc:tbl_etc"].AsInt);

		// With PatchDB deleted and the singleton destroyed, a new manager at the now-matching
		// version writes no PatchDB, so the reset follows only a version change.
		File.Delete(Path.Combine(dir, "PatchDB.json"));
		UnityEngine.Object.DestroyImmediate(DMPatchManager.instance.gameObject);
		Manager("http://127.0.0.1:1/");
		Assert.False(File.Exists(Path.Combine(dir, "PatchDB.json")));
	}
}
