/*
 * Tests of the Facebook, chat, ad, Igaworks, vibration and screenshot wrappers running without
 * their services. Each test resets shared state with World.Fresh and puts the component on an
 * object beside a PlayMaker FSM. It drives the component by direct calls or by SendMessage through
 * Send, then checks Tables.rootJson fields and the FSM's sent events. Send fails the test on any
 * log line that begins with Error or Exception, so calls to services that are absent must fail
 * quietly. In the chat tests, submitted and received messages wait in a queue, and nothing reaches
 * the FSM until its active state is idle.
 */
using System.Collections.Generic;
using System.Reflection;
using DMSimpleJSON;
using JiverModel;
using UnityEngine;
using Xunit;

public class SdkWrapperTests
{
	/// <summary>An object holding an FSM named "FSM" and the component.</summary>
	static T On<T>(out PlayMakerFSM fsm) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		fsm = go.AddComponent<PlayMakerFSM>();
		return go.AddComponent<T>();
	}

	/// <summary>Calls the methods by name as an FSM's SendMessage action does; none may log an error.</summary>
	static void Send(Component c, params object[] nameArg)
	{
		List<string> errors = new List<string>();
		// Only lines starting with Error or Exception count; warnings and ordinary logs pass.
		System.Action<string> log = l => { if (l.StartsWith("Error") || l.StartsWith("Exception")) errors.Add(l); };
		Engine.Logged += log;
		try
		{
			// nameArg alternates method name and argument, so it must have an even length or the
			// last read goes out of range.
			for (int i = 0; i < nameArg.Length; i += 2)
				c.gameObject.SendMessage((string)nameArg[i], nameArg[i + 1]);
			// One engine step lets any next-frame work the messages started run before errors are
			// checked.
			Engine.Step();
		}
		finally
		{
			// The handler is removed in finally so a throwing SendMessage does not leave it
			// attached for later tests.
			Engine.Logged -= log;
		}
		Assert.Empty(errors);
	}

	static JSONClass Json(string text)
	{
		return (JSONClass)JSONNode.Parse(text);
	}

	[Fact]
	public void FacebookInitSendsTheEventOnceAndACancelledLoginLeavesTheUserOut()
	{
		// FB's static s_Initialized is forgotten so FBInit does not carry over state from an
		// earlier test.
		World.ForgetStatic(typeof(Facebook.Unity.FB), "s_Initialized");
		World.Fresh();
		DMFacebook fb = On<DMFacebook>(out PlayMakerFSM fsm);
		PlayMakerFSM other = fb.gameObject.AddComponent<PlayMakerFSM>();
		other.FsmName = "other";
		fb.eventInitComplete = "FB / INIT";
		fb.FBInit();
		Engine.Pause(false);
		// Unpausing after FBInit delivers eventInitComplete once, and only to the FSM named FSM,
		// not to the one named other.
		Assert.Equal(new[] { "FB / INIT" }, fsm.Fsm.SentEvents);
		Assert.Empty(other.Fsm.SentEvents);

		Send(fb, "FBLoginForGameLogin", null, "FBLogin", null,
			"FBRequestAsFriendSelector", Json("{\"FriendSelectorMessage\":\"play\",\"FriendSelectorTitle\":\"t\"}"),
			"FBFeedMsg", Json("{\"msg\":\"hi\"}"),
			"FBLogEvent", Json("{\"parameters\":{\"level\":\"3\"}}"), "FBLogEvent", Json("{}"),
			"FBLogPurchase", Json("{\"logPurchase\":\"1.5\",\"currency\":\"USD\",\"parameters\":{\"item\":\"gold\"}}"));
		JSONNode facebook = Tables.rootJson["facebook"];
		// After the login messages, with no login completed, facebook stays not connecting, not
		// connected and has no id.
		Assert.Equal("false", facebook["isConnecting"].Value);
		Assert.Equal("false", facebook["isConnected"].Value);
		Assert.False(facebook.AsObject.ContainsKey("id"));
	}

	static JiverCustomUI Chat(out PlayMakerFSM fsm)
	{
		World.Fresh();
		Tables.rootJson["platform"]["language"] = "en";
		Assert.NotNull(Tables.instance);
		JiverCustomUI chat = On<JiverCustomUI>(out fsm);
		// Each call uses a new GUID string for Init.
		chat.Init(System.Guid.NewGuid().ToString());
		return chat;
	}

	[Fact]
	public void ChatStartsInTheDefaultEntrysLanguage()
	{
		World.Fresh();
		Assert.NotNull(Tables.instance);
		Tables.rootJson["etc"]["chatLang"]["default"] = JSONNode.Parse("[\"zz\",\"GB\"]");
		JiverCustomUI chat = On<JiverCustomUI>(out PlayMakerFSM fsm);
		// The default chatLang entry ["zz","GB"] sets chat/language to "zz_" as soon as the
		// component is added.
		Assert.Equal("zz_", Tables.rootJson["chat"]["language"].Value);
		JSONNode change = Json("{\"lang\":\"ko\"}");
		chat.ChangeLanguage(change);
		// Moving from that default to ko marks channelChange true on the node passed in.
		Assert.Equal("true", change["channelChange"].Value);
	}

	[Fact]
	public void ChatJoinsConnectsSendsAndDeliversThroughTheQueueInTheIdleState()
	{
		JiverCustomUI chat = Chat(out PlayMakerFSM fsm);
		JSONNode c = Tables.rootJson["chat"];
		Assert.IsType<JSONArray>(c["messages"]);
		chat.InitLanguage("ko");
		// InitLanguage("ko") sets the chat country to KR.
		Assert.Equal("KR", c["country"].Value);
		Tables.rootJson["user"]["nickname"] = "me";
		chat.Login(Json("{\"id\":\"u1\",\"nickname\":\"me\"}"));
		chat.Join("fbchannel0");
		chat.Connect();
		Assert.Equal("fbchannel0", c["connectUrl"].Value);
		Assert.Equal("true", c["isConnect"].Value);
		chat.GetChannelList(false);
		// The joined channel is listed under its bare url with one member.
		Assert.Equal("[{\"url\":\"fbchannel0\",\"memberCount\":\"1\"}]", c["channels"].ToString().Replace(" ", ""));

		Send(chat, "Submit", Json("{\"message\":\"hello\",\"country\":\"KR\"}"));
		// Submit only queues the message in _chatList; the FSM is not in idle, so nothing is
		// delivered yet.
		Assert.Equal(1, Tables.rootJson["_chatList"].Count);
		Assert.Empty(fsm.Fsm.SentEvents);
		fsm.Fsm.ActiveStateName = "idle";
		Engine.Step();
		// Once the FSM is idle, one step drains the queue into messages, sets lastMessage, takes
		// the nickname from user/nickname and sends update.
		Assert.Equal(0, Tables.rootJson["_chatList"].Count);
		Assert.Equal("hello", c["lastMessage"]["message"].Value);
		Assert.Equal("me", c["messages"][0]["nickname"].Value);
		Assert.Equal(new[] { "update" }, fsm.Fsm.SentEvents);

		chat.Disconnect();
		chat.ConnectPrevMsg(1);
		Engine.Step();
		// ConnectPrevMsg(1) after a disconnect loads one earlier message, for two in all.
		Assert.Equal(2, c["messages"].Count);
		chat.Disconnect();
		Send(chat, "Submit", Json("{\"message\":\"lost\"}"));
		// Submitting while disconnected sets errorCode 3 and sends error.
		Assert.Equal("3", c["errorCode"].Value);
		Assert.Equal("error", fsm.Fsm.LastEvent);

		JSONNode change = Json("{\"lang\":\"ko\"}");
		chat.ChangeLanguage(change);
		// Asking for the current language again adds no channelChange key.
		Assert.False(change.AsObject.ContainsKey("channelChange"));
		change["lang"] = "fr";
		chat.ChangeLanguage(change);
		Assert.Equal("true", change["channelChange"].Value);
		// Switching to fr changes the channel, sets country US and empties the channel list.
		Assert.Equal("US", c["country"].Value);
		Assert.Equal(0, c["channels"].Count);
	}

	[Fact]
	public void ChatDropsOtherCountriesBanWordsIgnoredSystemTextAndBadPayloads()
	{
		JiverCustomUI chat = Chat(out PlayMakerFSM fsm);
		Tables.rootJson["banWord"]["list"] = JSONNode.Parse("[\"bad\"]");
		Tables.rootJson["user"]["nickname"] = "me";
		chat.InitLanguage("ko");
		chat.ignoreSystems.Add("joined");
		fsm.Fsm.ActiveStateName = "idle";
		chat.OnMessageReceived(new Message("bob", "{\"message\":\"x\",\"country\":\"US\"}"));
		chat.OnMessageReceived(new Message("bob", "{\"message\":\"so BAD\",\"country\":\"all\"}"));
		chat.OnMessageReceived(new Message("bob", "not json"));
		chat.OnMessageReceived(new Message(null, "{}"));
		chat.OnSystemMessageReceived(new SystemMessage("bob joined"));
		chat.OnBroadcastMessageReceived(new BroadcastMessage("[\"US\",\"sale\"]"));
		Engine.Step();
		// None of these are kept. The reasons are another country's message, a ban word in other
		// case, text that is not JSON, a null sender, a system text containing the ignored
		// "joined", and a broadcast for US.
		Assert.Equal(0, Tables.rootJson["chat"]["messages"].Count);

		chat.OnMessageReceived(new Message("me", "{\"message\":\"bad\",\"country\":\"all\",\"nickname\":\"x\"}"));
		chat.OnSystemMessageReceived(new SystemMessage("maintenance"));
		chat.OnBroadcastMessageReceived(new BroadcastMessage("[\"KR\",\"sale\"]"));
		Engine.Step(3);
		// A message from the user's own nickname is kept despite the ban word, with its nickname
		// set to "me". System and broadcast entries get a type field, and all three keep their
		// arrival order.
		Assert.Equal("[{\"message\":\"bad\",\"country\":\"all\",\"nickname\":\"me\"},{\"message\":\"maintenance\",\"type\":\"system\"},{\"message\":\"sale\",\"type\":\"broadcast\"}]",
			Tables.rootJson["chat"]["messages"].ToString().Replace(" ", ""));
		Assert.Equal(3, fsm.Fsm.SentEvents.Count);
	}

	[Fact]
	public void ChatListsOnlyThisLanguagesChannelsBelowMaxChannelAndConnectNeedsLoginAndJoin()
	{
		JiverCustomUI chat = Chat(out PlayMakerFSM fsm);
		chat.maxChannel = 2;
		chat.Connect();
		// Connect before Login gives errorCode 1; after Login but before Join it gives 2.
		Assert.Equal("1", Tables.rootJson["chat"]["errorCode"].Value);
		chat.Login(Json("{\"id\":\"u1\",\"nickname\":\"me\"}"));
		chat.Connect();
		Assert.Equal("2", Tables.rootJson["chat"]["errorCode"].Value);
		foreach (string url in new[] { "fbchannel1", "fbchannel0", "fbchannel2" })
			chat.Join(url);
		Jiver.Join("ko_fbchannel0");
		Jiver.Join("lobby");
		chat.GetChannelList(true);
		// With maxChannel 2 only fbchannel0 and fbchannel1 are listed, in number order though
		// joined out of order. The channels joined straight through Jiver are not listed.
		Assert.Equal("[{\"url\":\"fbchannel0\",\"memberCount\":\"0\"},{\"url\":\"fbchannel1\",\"memberCount\":\"0\"}]",
			Tables.rootJson["chat"]["channels"].ToString().Replace(" ", ""));
		Assert.Equal("true", Tables.rootJson["chat"]["isChannelRequest"].Value);
	}

	[Fact]
	public void AdsAnswerAsANeverReadyService()
	{
		World.Fresh();
		ad a = On<ad>(out PlayMakerFSM fsm);
		JSONClass ready = new JSONClass(), shown = new JSONClass();
		// Every message in this list must run without logging an error.
		Send(a, "InitUnityAd", true, "SetZoneID", "", "IsReadyUnityAd", ready, "ShowUnityAd", shown,
			"InitAdmob", null, "ShowInterstitial", null, "InitIgawAD", "spot", "ShowAD", null,
			"InitED", "end", "ShowED", null, "ShowTnkEnd", null, "ShowTnkAd", "logic");
		Engine.Step(10);
		// The ready query writes false, and the show request writes Failed, into the nodes passed
		// in. Ten steps later the FSM has still received nothing.
		Assert.Equal("false", ready["result"].Value);
		Assert.Equal("Failed", shown["result"].Value);
		Assert.Empty(fsm.Fsm.SentEvents);
		a.OnInterstitialClosed(null, System.EventArgs.Empty);
		// Closing the interstitial sends ok to the FSM.
		Assert.Equal("ok", fsm.Fsm.LastEvent);
	}

	static bool Session(Igaworks i)
	{
		// Reads the private isStartSession field by reflection.
		return (bool)typeof(Igaworks).GetField("isStartSession", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(i);
	}

	[Fact]
	public void IgaworksStartsItsSessionOnceTheCountryIsKnownAndFollowsPause()
	{
		World.Fresh();
		DMNative native = FB2Native.native;
		Igaworks iga = native.GetComponent<Igaworks>();
		Engine.Step(5);
		// The session does not start while the country is unknown, even after five steps.
		Assert.False(Session(iga));
		native.OnInitLocale(Json("{\"country\":\"kr\",\"language\":\"ko\",\"market\":\"google\"}"));
		Engine.Step();
		// A locale with a country starts the session on the next step.
		Assert.True(Session(iga));
		Engine.Pause(true);
		Assert.False(Session(iga));
		Engine.Pause(false);
		// Pausing ends the session and resuming starts it again.
		Assert.True(Session(iga));
		Tables.rootJson["user"]["id"] = "p1";
		Send(native, "SetPersonID", null, "SetUserID", "p1", "PushEnable", "true", "SetTargetingData", "vip",
			"Retention", "tutorial", "SetBuy", "gold", "SetFirstTimeExperience", "lobby", "tnkSetBuy", "gold");
		// After these messages personID holds p1, the user id set just before them.
		Assert.Equal("p1", DMNative.personID);
		Engine.Quit();
		// Quitting ends the session.
		Assert.False(Session(iga));
	}

	[Theory]
	[InlineData("true", true)]
	[InlineData("false", false)]
	public void VibrationFollowsTheOption(string option, bool vibrate)
	{
		World.Fresh();
		// Starting from the opposite value shows that SetVibrate wrote the value read from
		// option/vibration.
		DeviceVibrate.vibrate = !vibrate;
		DMDataPrefs.SetString("option/vibration", option);
		new GameObject("ui").AddComponent<UI_Common>().SetVibrate();
		Assert.Equal(vibrate, DeviceVibrate.vibrate);
	}

	[Fact]
	public void ScreenshotIsHandedOverAtTheEndOfTheFrame()
	{
		World.Fresh();
		Texture2D shot = null;
		SA_ScreenShotMaker.Instance.OnScreenshotReady = t => shot = t;
		SA_ScreenShotMaker.Instance.GetScreenshot();
		// The screenshot is not delivered within GetScreenshot itself; it arrives after the next
		// step.
		Assert.Null(shot);
		Engine.Step();
		Assert.Equal(Screen.width, shot.width);
		Assert.Equal(Screen.height, shot.height);

		Object.Destroy(SA_ScreenShotMaker.Instance.gameObject);
		// After the instance's object is destroyed, Instance still gives a maker that delivers a
		// shot.
		Engine.Step();
		shot = null;
		SA_ScreenShotMaker.Instance.OnScreenshotReady = t => shot = t;
		SA_ScreenShotMaker.Instance.GetScreenshot();
		Engine.Step();
		Assert.NotNull(shot);
	}
}
