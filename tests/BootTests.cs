/*
 * Drives the native bridge as a device would, by feeding JSON strings to CallbackJavaFunc and then
 * reading what the handlers wrote under the "platform" node of Tables.rootJson. Each test calls
 * World.Fresh first and takes the bridge from FB2Native.native. The "method" field of each message
 * picks the handler, receiver component or callback that runs.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

public class BootTests
{
	/// <summary>Keeps the methods a native message reached.</summary>
	public class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void onTest(JSONNode json) { got.Add("onTest:" + json["n"].Value); }
		void SetUserID(string id) { got.Add("SetUserID:" + id); }
	}

	/// <summary>
	/// A property, so every read fetches the node from the current root rather than holding one
	/// node.
	/// </summary>
	static JSONNode Platform { get { return Tables.rootJson["platform"]; } }

	[Fact]
	public void HandshakeWithTheDeviceFillsThePlatform()
	{
		World.Fresh();
		DMNative native = FB2Native.native;
		native.Init("DMNative");
		native.InitLocale();
		native.CallbackJavaFunc("{\"method\":\"OnSetAppActive\",\"isGPSFailed\":\"false\",\"regId\":\"r1\"}");
		native.CallbackJavaFunc("{\"method\":\"OnInitLocale\",\"country\":\"kr\",\"market\":\"google\",\"language\":\"KO\"}");
		// This later OnInitLocale overrides the first: an empty country is stored as "--" and "En"
		// as "en", while initCountry keeps the first message's "kr" upper-cased to "KR".
		native.CallbackJavaFunc("{\"method\":\"OnInitLocale\",\"country\":\"\",\"market\":\"google\",\"language\":\"En\"}");
		// Only the text after the slash is kept, so "version/1.2" stores "1.2".
		native.SetPlatform("version/1.2");

		// isConnecting is compared as the string "true", not through AsBool.
		Assert.Equal("true", Platform["isConnecting"].Value);
		Assert.False(Platform["isGPSFailed"].AsBool);
		Assert.True(Platform["isSetActive"].AsBool);
		Assert.Equal("r1", Platform["regId"].Value);
		Assert.Equal("google", Platform["market"].Value);
		Assert.Equal("--", Platform["country"].Value);
		Assert.Equal("en", Platform["language"].Value);
		Assert.Equal("KR", Platform["initCountry"].Value);
		Assert.Equal("1.2", Platform["version"].Value);
	}

	[Fact]
	public void NativeMessagesReachEveryReceiverAndBadInputReachesNone()
	{
		World.Fresh();
		DMNative native = FB2Native.native;
		Receiver own = native.gameObject.AddComponent<Receiver>();
		GameObject other = new GameObject("other");
		Receiver added = other.AddComponent<Receiver>();
		native.AddRecive(other);
		// Registering the same object twice still gives it one call per message, as its single
		// "onTest:1" entry shows.
		native.AddRecive(other);
		List<string> calls = new List<string>();
		// The dictionary handler for the method runs before reciveCall, which matches the order
		// "dic", "call:onTest".
		native.reciveDic["onTest"] = json => calls.Add("dic");
		native.reciveCall = json => calls.Add("call:" + json["method"].Value);

		native.CallbackJavaFunc("{\"method\":\"onTest\",\"n\":\"1\"}");
		Assert.Equal(new[] { "onTest:1" }, own.got);
		Assert.Equal(new[] { "onTest:1" }, added.got);
		Assert.Equal(new[] { "dic", "call:onTest" }, calls);

		List<string> log = new List<string>();
		// The handler is removed in finally so a throwing call cannot leave the log attached to
		// the engine.
		Engine.Logged += log.Add;
		try
		{
			// Input that does not parse is logged as "Error: " plus the raw text and reaches no
			// receiver, dictionary entry or callback, so the counts stay at one and two.
			native.CallbackJavaFunc("not json");
		}
		finally
		{
			Engine.Logged -= log.Add;
		}
		Assert.Contains("Error: not json", log);
		Assert.Single(own.got);
		Assert.Equal(2, calls.Count);

		native.RemoveRecive(other);
		Object.DestroyImmediate(own);
		// With one receiver removed and the other destroyed, this message reaches neither
		// component.
		native.CallbackJavaFunc("{\"method\":\"onTest\",\"n\":\"2\"}");
		Assert.Single(added.got);
		// The outgoing object is built with "class" before "method".
		Assert.Equal("{\"class\":\"DMUtil\",\"method\":\"OpenUri\"}", DMNative.MakeJson("DMUtil", "OpenUri").ToString());
	}

	[Fact]
	public void SignInRepliesAndTheUserIdWriteTheirState()
	{
		World.Fresh();
		DMNative native = FB2Native.native;
		// ConnectPlatform marks the platform as connecting before any reply arrives.
		native.ConnectPlatform();
		Assert.Equal("true", Platform["isConnecting"].Value);
		native.CallbackJavaFunc("{\"method\":\"onConnected\",\"name\":\"Kim\",\"imageUrl\":\"http://img\",\"id\":\"g7\"}");
		Assert.Equal("googlePlus", Platform["platform"].Value);
		Assert.Equal("Kim", Platform["nickname"].Value);
		Assert.Equal("g7", Platform["id"].Value);
		Assert.Equal("false", Platform["isConnecting"].Value);
		Assert.Equal("true", Platform["isConnected"].Value);

		native.CallbackJavaFunc("{\"method\":\"onConnectionFailed\",\"isGPSFailed\":\"true\"}");
		Assert.Equal("false", Platform["isConnected"].Value);
		Assert.True(Platform["isGPSFailed"].AsBool);
		native.CallbackJavaFunc("{\"method\":\"onResolutionError\"}");
		Assert.Equal("true", Platform["isResolutionError"].Value);
		// onConnectCheck writes its result to "check" and "checkConnected" rather than to the live
		// flags.
		native.CallbackJavaFunc("{\"method\":\"onConnectCheck\",\"isConnecting\":\"false\",\"isConnected\":\"true\"}");
		Assert.Equal("true", Platform["check"].Value);
		Assert.Equal("true", Platform["checkConnected"].Value);

		Receiver r = native.gameObject.AddComponent<Receiver>();
		Tables.rootJson["user"]["id"] = "u42";
		// SetPersonID copies user/id into the static personID and sends it to SetUserID on
		// components of the bridge object.
		native.SetPersonID();
		Assert.Equal("u42", DMNative.personID);
		Assert.Equal(new[] { "SetUserID:u42" }, r.got);
	}
}
