/*
 * Tests the DMSimpleJSON node types on their own, without PlayMaker: parsing, escapes, typed
 * accessors, writes through missing keys, key order, null comparisons, JSON.Parse value
 * substitution and binary serialization tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DMSimpleJSON;
using Xunit;

public class JsonTests
{
	[Fact]
	public void ParseReadWriteIterateAndRoundTrip()
	{
		JSONNode root = JSONNode.Parse("{\"name\":\"Kim \\\"Ace\\\"\\n\\u00e9\",\"stats\":{\"power\":12,\"avg\":0.315},\"bats\":[\"b1\",\"b2\"],\"ok\":true}");
		Assert.Equal("Kim \"Ace\"\n\u00e9", root["name"].Value);
		Assert.Equal(12, root["stats"]["power"].AsInt);
		Assert.Equal(0.315f, root["stats"]["avg"].AsFloat);
		Assert.Equal("b2", root["bats"][1].Value);
		Assert.True(root["ok"].AsBool);

		root["stats"]["power"].AsInt = 13;
		// Index 5 on a two-item array appends, so "b3" lands at index 2.
		root["bats"][5] = "b3";
		// Writing through the missing keys a and b creates both objects.
		root["a"]["b"].AsBool = true;
		Assert.Equal(13, root["stats"]["power"].AsInt);
		Assert.Equal("b3", root["bats"][2].Value);
		Assert.True(root["a"]["b"].AsBool);

		Assert.Equal(new[] { "name", "stats", "bats", "ok", "a" }, root.AsObject.Dict.Keys);
		string text = root.ToString();
		Assert.Equal(text, JSONNode.Parse(text).ToString());
		// ToString("") reparses to the same text as the default form.
		Assert.Equal(text, JSONNode.Parse(root.ToString("")).ToString());
	}

	[Fact]
	public void JsonParseReplacesValuesNotKeysAndGivesNullWhenMalformed()
	{
		// ReplaceDic is static, so the finally block resets it to keep other tests unaffected.
		// Values are replaced but keys are not.
		JSON.ReplaceDic = new Dictionary<string, string> { { "@hi", "annyeong" } };
		try
		{
			JSONNode node = JSON.Parse("{\"@hi\":\"@hi\",\"list\":[\"@hi\"]}");
			Assert.Equal("annyeong", node["@hi"].Value);
			Assert.Equal("annyeong", node["list"][0].Value);
			// Malformed input makes JSON.Parse return null, while JSONNode.Parse throws
			// FormatException for such text.
			Assert.Null(JSON.Parse("{\"a\":[1,2}"));
		}
		finally
		{
			JSON.ReplaceDic = null;
		}
	}

	[Fact]
	public void ParseOfNothingIsNull()
	{
		Assert.Null(JSONNode.Parse(null));
		Assert.Null(JSONNode.Parse(""));
		// Text with no brackets gives null rather than throwing.
		Assert.Null(JSONNode.Parse("plain text"));
	}

	[Theory]
	[InlineData("{\"a\":1")]
	[InlineData("{\"a\":1]")]
	[InlineData("{\"a\":\"x}")]
	[InlineData("{\"a\"}")]
	public void UnbalancedOrStrayTextThrows(string text)
	{
		Assert.Throws<FormatException>(() => JSONNode.Parse(text));
	}

	[Fact]
	public void MissingNodeEqualsNullAndStringComparesByValue()
	{
		JSONNode root = JSONNode.Parse("{\"type\":\"scene\"}");
		// Missing lookups compare equal to null, even when chained, and read as 0.
		Assert.True(root["none"] == null);
		Assert.True(root["none"]["deeper"] == null);
		Assert.Equal(0, root["none"].AsInt);
		Assert.True(root["type"] == "scene");
		Assert.False(root["type"] != (string)"scene");
		Assert.False(root["type"] == null);
	}

	[Fact]
	public void WritesThroughOnePlaceholderLandInOneNode()
	{
		JSONNode root = new JSONClass();
		// The placeholder is attached to root when the first Add runs, so both adds land in one
		// chat/messages array.
		JSONNode messages = root["chat"]["messages"];
		messages.Add("m1");
		messages.Add("m2");
		JSONNode path = root;
		// The assignment yields the new object, so path continues on it.
		path = path["x"] = new JSONClass();
		path["y"] = "1";
		Assert.Equal("{\"chat\":{\"messages\":[\"m1\",\"m2\"]},\"x\":{\"y\":\"1\"}}", root.ToString());
	}

	[Fact]
	public void AddReplacesInPlaceAndRemoveKeepsInsertionOrder()
	{
		JSONClass c = new JSONClass();
		c.Add("a", "1");
		c.Add("b", "2");
		c.Add("c", "3");
		// A repeated key replaces the value in place, so a stays first. Removing a missing key
		// gives null or false.
		c.Add("a", "9");
		Assert.Null(c.Remove("missing"));
		Assert.False(c.RemoveKey("missing"));
		Assert.Equal("2", c.Remove("b").Value);
		c["d"] = "4";

		Assert.Equal(new[] { "a", "c", "d" }, c.Dict.Keys);
		Assert.Equal("9", c["a"].Value);
		for (int i = 0; i < c.Count; i++)
		{
			// Integer indexes follow key order.
			Assert.Equal(c[c.GetKey(i)].Value, c[i].Value);
		}
	}

	[Fact]
	public void FindStringGivesFirstMatchOrMinusOne()
	{
		JSONArray array = JSONNode.Parse("[\"x\",\"y\",\"y\"]").AsArray;
		Assert.Equal(1, array.FindString("y"));
		Assert.Equal(-1, array.FindString("z"));
	}

	[Fact]
	public void SerializeWritesTags()
	{
		MemoryStream stream = new MemoryStream();
		// Strings that parse as an int, float or bool get typed tags. Each container writes its
		// tag and an Int32 count, and each class entry writes its key before its value.
		JSONNode.Parse("{\"k\":[\"7\",\"1.5\",\"true\",\"abc\"]}").Serialize(new BinaryWriter(stream));
		BinaryReader r = new BinaryReader(new MemoryStream(stream.ToArray()));

		Assert.Equal((byte)JSONBinaryTag.Class, r.ReadByte());
		Assert.Equal(1, r.ReadInt32());
		Assert.Equal("k", r.ReadString());
		Assert.Equal((byte)JSONBinaryTag.Array, r.ReadByte());
		Assert.Equal(4, r.ReadInt32());
		Assert.Equal((byte)JSONBinaryTag.IntValue, r.ReadByte());
		Assert.Equal(7, r.ReadInt32());
		Assert.Equal((byte)JSONBinaryTag.FloatValue, r.ReadByte());
		Assert.Equal(1.5f, r.ReadSingle());
		Assert.Equal((byte)JSONBinaryTag.BoolValue, r.ReadByte());
		Assert.True(r.ReadBoolean());
		Assert.Equal((byte)JSONBinaryTag.Value, r.ReadByte());
		Assert.Equal("abc", r.ReadString());
	}
}
