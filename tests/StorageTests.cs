/*
 * Tests of the file-backed stores DMDataPrefs and DMPatchPrefs, PlayerPrefs slot migration, DMFile
 * plain and compressed I/O, and the DMPlayerPrefs, DMSceneStore and SA_IdFactory helpers. Most
 * tests write, save, then use World.ForgetStatic on the store's _json field to drop its in-memory
 * copy, so the next read must load from the file. This shows what Save and Quit actually wrote.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class StorageTests
{
	[Fact]
	public void DataPrefsAreSavedToTheFileAndReadBackByANewLoad()
	{
		string dir = World.Fresh();
		DMDataPrefs.SetString("name", "kim");
		DMDataPrefs.SetInt("option/vibration", 1);
		DMDataPrefs.SetFloat("volume", 0.5f);
		DMDataPrefs.SetString("gone", "x");
		// DeleteKey reports true for an existing key and false for a missing one.
		Assert.True(DMDataPrefs.DeleteKey("gone"));
		Assert.False(DMDataPrefs.HasKey("gone"));
		DMDataPrefs.Save();
		Assert.True(File.Exists(Path.Combine(dir, "DMDataPrefs.json")));

		World.ForgetStatic(typeof(DMDataPrefs), "_json");
		Assert.Equal("kim", DMDataPrefs.GetString("name"));
		Assert.Equal(1, DMDataPrefs.GetInt("option/vibration"));
		Assert.Equal(0.5f, DMDataPrefs.GetFloat("volume"));
		// A missing key yields the default passed in.
		Assert.Equal(7, DMDataPrefs.GetInt("missing", 7));
		Assert.False(DMDataPrefs.DeleteKey("missing"));
	}

	[Fact]
	public void DeleteAllClearsMemoryButNotTheFileUntilSave()
	{
		World.Fresh();
		DMDataPrefs.SetString("k", "v");
		DMDataPrefs.Save();
		DMDataPrefs.DeleteAll();
		Assert.False(DMDataPrefs.HasKey("k"));
		World.ForgetStatic(typeof(DMDataPrefs), "_json");
		// DeleteAll clears memory only; the file still holds "v" until the next Save.
		Assert.Equal("v", DMDataPrefs.GetString("k"));
	}

	[Fact]
	public void PlayerPrefsSlotsMoveIntoThePrefsFile()
	{
		World.Fresh();
		PlayerPrefs.SetString("slot1/id", "u77");
		// The name is stored as base64 of UTF-8 text and must survive the move unchanged.
		PlayerPrefs.SetString("slot1/name", System.Convert.ToBase64String(Encoding.UTF8.GetBytes("홍길동")));
		PlayerPrefs.SetString("slot1/lv", "12");
		PlayerPrefs.SetString("slot1/platform", "google");
		DMDataPrefs.PlayerPrefsSaveConverter();

		// Moved keys are removed from PlayerPrefs.
		Assert.False(PlayerPrefs.HasKey("slot1/id"));
		World.ForgetStatic(typeof(DMDataPrefs), "_json");
		Assert.Equal("u77", DMDataPrefs.GetString("slot1/id"));
		Assert.Equal("홍길동", Encoding.UTF8.GetString(System.Convert.FromBase64String(DMDataPrefs.GetString("slot1/name"))));
		Assert.Equal("12", DMDataPrefs.GetString("slot1/lv"));
		Assert.False(DMDataPrefs.HasKey("slot0/id"));
	}

	[Fact]
	public void PlayerPrefsWithoutASlotIdAreLeftAlone()
	{
		World.Fresh();
		PlayerPrefs.SetString("slot0/lv", "3");
		DMDataPrefs.PlayerPrefsSaveConverter();
		// slot0 has no id key, so its lv stays in PlayerPrefs and is not copied.
		Assert.Equal("3", PlayerPrefs.GetString("slot0/lv", ""));
		Assert.False(DMDataPrefs.HasKey("slot0/lv"));
	}

	[Fact]
	public void PatchPrefsAreSavedAndReadBack()
	{
		string dir = World.Fresh();
		DMPatchPrefs.SetString("group", "g1");
		DMPatchPrefs.SetInt("count", 4);
		DMPatchPrefs.Save();
		Assert.True(File.Exists(Path.Combine(dir, "DMPatchPrefs.json")));
		World.ForgetStatic(typeof(DMPatchPrefs), "_json");
		Assert.Equal("g1", DMPatchPrefs.GetString("group"));
		Assert.Equal(4, DMPatchPrefs.GetInt("count"));
		Assert.Equal("none", DMPatchPrefs.GetString("missing", "none"));
	}

	[Fact]
	public void FilesAreWrittenPlainOrCompressedAndReadBack()
	{
		string dir = World.Fresh();
		string plain = Path.Combine(dir, "plain.txt");
		Assert.True(DMFile.WriteAllText(plain, "hello"));
		Assert.Equal("hello", DMFile.ReadAllText(plain));
		// Plain bytes are not taken as compressed data; the result is null.
		Assert.Null(DMFile.ReadUncompressAllText(DMFile.ReadAllBytes(plain)));

		string big = new string('a', 600) + "end";
		string packed = Path.Combine(dir, "packed.bytes");
		Assert.True(DMFile.WriteCompressAllText(packed, big));
		byte[] raw = DMFile.ReadAllBytes(packed);
		// 603 mostly repeated characters compress to fewer bytes.
		Assert.True(raw.Length < big.Length);
		Assert.Equal(big, DMFile.ReadUncompressAllText(raw));
		Assert.Equal(big, Encoding.UTF8.GetString(DMFile.Uncompress(raw)));

		int offset = 0, count = 0;
		byte[] framed = new byte[raw.Length + 5];
		raw.CopyTo(framed, 5);
		// The compressed bytes sit after a 5-byte prefix. The call is given that start and length,
		// and it reports through offset and count where the text lies in the returned buffer.
		byte[] unpacked = DMFile.Uncompress(framed, 5, raw.Length, ref offset, ref count);
		Assert.Equal(big, Encoding.UTF8.GetString(unpacked, offset, count));

		string small = Path.Combine(dir, "small.bytes");
		Assert.True(DMFile.WriteCompressAllText(small, "tiny"));
		// ReadAllText gives back the text of a file written by WriteCompressAllText.
		Assert.Equal("tiny", DMFile.ReadAllText(small));
	}

	[Fact]
	public void MissingFilesGiveNullNotAThrow()
	{
		string dir = World.Fresh();
		string missing = Path.Combine(dir, "none", "x.txt");
		Assert.Null(DMFile.ReadAllText(missing));
		Assert.Null(DMFile.ReadAllBytes(missing));
		Assert.Null(DMFile.ReadUncompressAllText(null));
		// Reads of a missing path return null, and a write into a missing directory returns false.
		Assert.False(DMFile.WriteAllText(missing, "x"));
	}

	[Fact]
	public void PlayerPrefsWrapperSceneStoreAndIdFactoryKeepValues()
	{
		World.Fresh();
		DMPlayerPrefs prefs = DMPlayerPrefs.instance;
		prefs.SetIntFromID("coins", 5);
		prefs.SetStringFromID("nick", "lee");
		Assert.Equal(5, DMDataPrefs.GetInt("coins"));
		Assert.Equal("lee", prefs.GetStringFromID("nick"));
		prefs.SetMemInt("a", 3);
		prefs.SetMemString("b", "x");
		Assert.Equal(3, prefs.GetMemInt("a"));
		prefs.SetMemInt("a", 0);
		prefs.SetMemString("b", null);
		Assert.Equal(0, prefs.GetMemInt("a"));
		// A string set to null reads back as "".
		Assert.Equal("", prefs.GetMemString("b"));

		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		// The stream holds key and value pairs, a string followed by an int.
		bw.Write("k1"); bw.Write(9); bw.Write("k2"); bw.Write(10);
		ms.Position = 0;
		prefs.SetMemInt(new BinaryReader(ms));
		Assert.Equal(10, prefs.GetMemInt("k2"));

		DMSceneStore.instance.keyStore["level"] = 4;
		Assert.Equal(4, DMSceneStore.instance.keyStore["level"]);

		int first = SA_IdFactory.NextId;
		// Each read of NextId advances it by one.
		Assert.Equal(first + 1, SA_IdFactory.NextId);
		Assert.Equal(8, SA_IdFactory.RandomString.Length);
	}

	[Fact]
	public void QuittingSavesThePrefsForTheNextRun()
	{
		string dir = World.Fresh();
		Assert.NotNull(FB2Resources.resource);
		DMDataPrefs.SetString("option/vibration", "false");
		int id = SA_IdFactory.NextId;
		// Quit saves both the prefs and the id counter, so the next run continues from id + 1.
		Engine.Quit();

		World.Fresh(dir);
		Assert.Equal("false", DMDataPrefs.GetString("option/vibration"));
		Assert.Equal(id + 1, SA_IdFactory.NextId);
	}
}
