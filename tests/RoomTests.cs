/*
 * Tests of the match room and friend room, driven by made-up device replies. Reply and RoomFills
 * build JSON messages that carry a method name and a participant list, and pass them to
 * Dev.Device. PeerSends wraps a peer packet with DMGooglePlay.p2pEncryption inside a RecvP2P
 * message. Each test first calls Profile, which keeps the list Dev.Native returns as the record of
 * outgoing packets and seeds Tables.rootJson. It then creates the room and steps the engine so
 * Start has run. PlayMaker actions are built by Action, bound to a fresh FSM, and the tests check
 * the FSM's sent events, the recorded packets and the values written to Tables.rootJson.
 */
using System.Collections.Generic;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class RoomTests
{
	/// <summary>
	/// Default participant list: two players, ordered p2 then p1, with this device at index 0.
	/// </summary>
	const string Two = "\"participants\":[\"p2\",\"p1\"],\"myIndex\":0";

	/// <summary>
	/// Splices method and rest into one object, so Reply("onJoinPlayer") yields
	/// {"method":"onJoinPlayer","participants":["p2","p1"],"myIndex":0}. rest must be bare JSON
	/// members without braces.
	/// </summary>
	static void Reply(string method, string rest = Two)
	{
		Dev.Device("{\"method\":\"" + method + "\"," + rest + "}");
	}

	/// <summary>
	/// Builds the peer's packet from code, method and rest, passes it through p2pEncryption and
	/// embeds the result as the p2p field. The single engine step lets next-frame work run before
	/// the caller asserts.
	/// </summary>
	static void PeerSends(string code, string method, string rest)
	{
		Dev.Device("{\"method\":\"RecvP2P\",\"p2p\":\"" + DMGooglePlay.p2pEncryption("{\"code\":\"" + code + "\",\"method\":\"" + method + "\"," + rest + "}") + "\"}");
		Engine.Step(1);
	}

	/// <summary>The device's replies while a room fills: created, the other player joins, all connected.</summary>
	static void RoomFills()
	{
		Reply("onRoomCreated", "\"participants\":[\"p2\"],\"myIndex\":0");
		Reply("onJoinPlayer");
		Reply("onRoomConnected");
	}

	/// <summary>
	/// The list is taken before the tables are seeded, and callers read it later as the packets
	/// sent. league/stages holds only stageA, the stageName the start packet is expected to carry.
	/// </summary>
	static List<JSONNode> Profile()
	{
		List<JSONNode> sent = Dev.Native();
		JSONNode user = JSON.Parse("{\"id\":\"me\",\"exp\":\"500\",\"proleague\":{\"current\":[3]},\"international\":{\"current\":[2,5]}}");
		Tables.rootJson["user"] = user;
		Tables.rootJson["platform"]["net"] = "2";
		Tables.rootJson["league"] = JSON.Parse("{\"pro\":\"true\",\"stages\":[\"stageA\"]}");
		return sent;
	}

	/// <summary>The match room object of the wait scene, after its Start.</summary>
	static CreateRoom Room()
	{
		CreateRoom room = new GameObject("room").AddComponent<CreateRoom>();
		Engine.Step(1);
		return room;
	}

	/// <summary>
	/// The action is not placed in any state. It is only bound to pm's Fsm, and Reset gives its
	/// fields their defaults before the test sets events.
	/// </summary>
	static T Action<T>(PlayMakerFSM pm) where T : FsmStateAction, new()
	{
		T a = new T();
		a.Fsm = pm.Fsm;
		a.Reset();
		return a;
	}

	static PlayMakerFSM Fsm(string name = "fsm")
	{
		return new GameObject(name).AddComponent<PlayMakerFSM>();
	}

	[Fact]
	public void AMatchRoomStartsWhenBothPlayersExchangedTheStartPacket()
	{
		List<JSONNode> sent = Profile();
		Room();
		PlayMakerFSM pm = Fsm();
		FB2WaitRoom wait = Action<FB2WaitRoom>(pm);
		wait.joinSucess = new FsmEvent("joined");
		wait.OnEnter();
		// Entering the wait action starts connecting before any device reply arrives.
		Assert.True(FB2Native.gpa.IsConnecttingRoom);
		RoomFills();
		// Filling the room sends exactly one packet, this player's start packet.
		JSONNode start = Dev.Packet(Assert.Single(sent));
		Assert.Equal("{\"code\":\"CreateRoom\",\"method\":\"ppStartGame\",\"playerId\":\"me\",\"stageName\":\"stageA\"}", start.ToString());
		// The local start packet alone fires nothing; the peer's start packet must arrive first.
		Assert.Null(pm.Fsm.LastEvent);
		PeerSends("CreateRoom", "ppStartGame", "\"playerId\":\"you\",\"stageName\":\"stageB\"");
		Assert.Equal("joined", pm.Fsm.LastEvent);
		// The peer's start packet makes this side send one more packet, for two in all.
		Assert.Equal(2, sent.Count);
		PeerSends("CreateRoom", "ppStartGame", "\"playerId\":\"you\",\"stageName\":\"stageB\"");
		// A repeated peer start packet does not fire joined a second time.
		Assert.Equal(new[] { "joined" }, pm.Fsm.SentEvents);
		CreateRoom.instance.MakeStartPacket("/DB/temp/start");
		// Participants ordered p2, p1 with myIndex 0 give PlayerA "you", PlayerB "me" and the
		// peer's stageB.
		Assert.Equal("you|me|stageB", string.Join("|", new[] { "PlayerA", "PlayerB", "stage" }.Select(k => Tables.rootJson["temp"]["start"][k].Value)));
		Assert.Equal("weStartGame", Tables.rootJson["temp"]["start"]["method"].Value);
		// After onPeersConnected orders them p1, p2, the same call puts "me" first and uses this
		// player's stageA.
		Reply("onPeersConnected", "\"participants\":[\"p1\",\"p2\"],\"myIndex\":0");
		CreateRoom.instance.MakeStartPacket("/DB/temp/start");
		Assert.Equal("me|you|stageA", string.Join("|", new[] { "PlayerA", "PlayerB", "stage" }.Select(k => Tables.rootJson["temp"]["start"][k].Value)));
	}

	/// <summary>
	/// The two curStage rows differ only in exp, 500 against 50, so the expected id depends on exp
	/// measured against the upgradeJson user thresholds of 100, 300 and 600 set in the body.
	/// </summary>
	[Theory]
	[InlineData(PlayerData.eRoom.curPro, "500", 26003)]
	[InlineData(PlayerData.eRoom.everybodyPro, "500", 27000)]
	[InlineData(PlayerData.eRoom.curStage, "500", 21105)]
	[InlineData(PlayerData.eRoom.curStage, "50", 29999)]
	[InlineData(PlayerData.eRoom.everybodyInternational, "500", 28000)]
	[InlineData(PlayerData.eRoom.max, "500", 29000)]
	public void EachRoomKindHasItsRoomId(PlayerData.eRoom kind, string exp, int id)
	{
		Profile();
		Tables.rootJson["user"]["exp"] = exp;
		Tables.instance.upgradeJson = JSON.Parse("{\"user\":{\"0\":100,\"1\":300,\"2\":600}}");
		CreateRoom room = Room();
		// Set after Room() returns, so after the component's Start has run.
		room.roomIdInterStart = 1000;
		Assert.Equal(id, room.GetRoomID(kind));
	}

	[Fact]
	public void NoPeerWithinTheWaitTimeLeavesTheRoomAndFails()
	{
		List<JSONNode> sent = Profile();
		CreateRoom room = Room();
		room.waitTime = 1f;
		PlayMakerFSM pm = Fsm();
		FB2WaitRoom wait = Action<FB2WaitRoom>(pm);
		wait.joinFailed = new FsmEvent("failed");
		wait.OnEnter();
		Reply("onRoomCreated");
		Engine.Run(0.9f);
		Reply("onJoinedRoom");
		Engine.Run(0.9f);
		// 1.8 s after creation and 0.9 s after joining, nothing has fired yet.
		Assert.Empty(pm.Fsm.SentEvents);
		Engine.Run(0.2f);
		// Even past the 1 s waitTime, no event fires until the device confirms the room was left.
		Assert.Empty(pm.Fsm.SentEvents);
		Reply("onLeftRoom");
		Engine.Step(1);
		Assert.Equal(new[] { "failed" }, pm.Fsm.SentEvents);
		Assert.False(room.enabled);
		// The room never filled, so no start packet went out.
		Assert.Empty(sent);
	}

	[Fact]
	public void APeerLeavingBeforeTheStartLetsItGoAgainAndAfterItEndsTheRoom()
	{
		List<JSONNode> sent = Profile();
		CreateRoom room = Room();
		room.JoinGame(true, "stageA", null, null);
		RoomFills();
		Reply("onPeerLeft", "\"participants\":[\"p2\"],\"myIndex\":0");
		// A peer leaving before the start is recorded on FB2Native.gpa.
		Assert.True(FB2Native.gpa.IsLeftPeer);
		Reply("onJoinPlayer");
		// When the peer rejoins, a second start packet goes out.
		Assert.Equal(2, sent.Count);
		Assert.NotNull(NetManager.netMng);
		Reply("onGPGFailed", "\"message\":\"x\"");
		// onGPGFailed reaches the FSM named FSM on /DMNetwork as NET / WEB ERROR.
		Assert.Equal("NET / WEB ERROR", PlayMakerFSM.FindFsmOnGameObject(GameObject.Find("/DMNetwork"), "FSM").Fsm.LastEvent);
		room.MakeStartPacket("/DB/temp/start");
		Reply("onPeerLeft", "\"participants\":[\"p2\"],\"myIndex\":0");
		// Once the start packet has been made, a peer leaving swaps FB2Native.SendP2P for the
		// room's NullSend.
		Assert.Equal((DMDelagate.CallbackJson)room.NullSend, FB2Native.SendP2P);
	}

	[Fact]
	public void TheRoomActionsLeaveAndTellOfALeftPeer()
	{
		Profile();
		PlayMakerFSM pm = Fsm();
		FB2WaitRoomExit exit = Action<FB2WaitRoomExit>(pm);
		exit.OnEnter();
		// With no room joined, the exit action finishes at once.
		Assert.True(exit.Finished);
		Room().JoinGame(true, "stageA", null, null);
		RoomFills();
		exit = Action<FB2WaitRoomExit>(pm);
		exit.finishEvent = new FsmEvent("left");
		// With finishWait set, exit stays unfinished until onLeftRoom arrives.
		exit.finishWait = true;
		exit.OnEnter();
		Engine.Step(2);
		Assert.False(exit.Finished);
		Reply("onLeftRoom");
		Engine.Step(1);
		Assert.True(exit.Finished);
		Assert.Equal("left", pm.Fsm.LastEvent);
		FB2WaitRoomState state = Action<FB2WaitRoomState>(pm);
		state.peerLeft = new FsmEvent("peerLeft");
		state.OnEnter();
		// Entering the state action sends nothing by itself.
		Assert.Equal("left", pm.Fsm.LastEvent);
		Reply("onPeerLeft", "\"participants\":[\"p2\"]");
		Assert.Equal("peerLeft", pm.Fsm.LastEvent);
		state.OnExit();
		state.OnEnter();
		// Re-entering after a peer has already left sends peerLeft again straight away.
		Assert.Equal(new[] { "left", "peerLeft", "peerLeft" }, pm.Fsm.SentEvents);
		state.OnExit();
		Reply("onPeerLeft");
		// After OnExit, further onPeerLeft replies no longer reach the FSM.
		Assert.Equal(3, pm.Fsm.SentEvents.Count);
	}

	[Fact]
	public void AFriendRoomStartsOnTheStartExchangeOrFailsAfterTheWaitTime()
	{
		List<JSONNode> sent = Profile();
		PlayMakerFSM pm = Fsm("friend");
		// A second FSM named Recv on the same object is the one that gets the UDP / ivLeftFriend
		// event.
		PlayMakerFSM recv = pm.gameObject.AddComponent<PlayMakerFSM>();
		recv.FsmName = "Recv";
		RoomManager2 friend = pm.gameObject.AddComponent<RoomManager2>();
		Engine.Step(1);
		friend.JoinGame(JSON.Parse("{\"unique\":\"4321\"}"));
		RoomFills();
		// The friend room's start packet carries no stageName.
		Assert.Equal("{\"code\":\"CreateRoom\",\"method\":\"ppStartGame\",\"playerId\":\"me\"}", Dev.Packet(Assert.Single(sent)).ToString());
		PeerSends("CreateRoom", "ppStartGame", "\"playerId\":\"you\"");
		Assert.Equal(new[] { "ok" }, pm.Fsm.SentEvents);
		Assert.Equal(2, sent.Count);
		// The friend scene's FSM listens to the room again for the friend leaving.
		FB2Native.native.AddRecive(pm.gameObject);
		Reply("onPeerLeft", "\"participants\":[\"p2\"]");
		Assert.Equal("UDP / ivLeftFriend", recv.Fsm.LastEvent);
		friend.waitTime = 1f;
		// The rejoin uses waitTime 1. onLeftRoom comes at 0.5 s, and by 1.6 s the FSM has received
		// error.
		friend.JoinGame(JSON.Parse("{\"unique\":\"4321\"}"));
		Engine.Run(0.5f);
		Reply("onLeftRoom");
		Engine.Run(1.1f);
		Assert.Equal(new[] { "ok", "error" }, pm.Fsm.SentEvents);
	}

	[Fact]
	public void RoomRepliesReachTheFsmWithTheirPayload()
	{
		Profile();
		PlayMakerFSM pm = Fsm();
		FsmRoom room = pm.gameObject.AddComponent<FsmRoom>();
		room.InitRoom();
		string[] names = { "onJoinedRoom", "onJoinPlayer", "onRoomCreated", "onRoomConnected", "onPeersConnected", "onLeftRoom", "onGPGFailed", "onPeerLeft" };
		foreach (string name in names)
		{
			Reply(name, "\"n\":\"" + name + "\"");
			// Each reply's payload is copied into temp/result before the test reads it.
			Assert.Equal(name, Tables.rootJson["temp"]["result"]["n"].Value);
		}
		// Events arrive in reply order, each named "ROOM / " plus the method.
		Assert.Equal(names.Select(n => "ROOM / " + n), pm.Fsm.SentEvents);
		room.Release();
		Reply("onJoinedRoom", "\"n\":\"late\"");
		// After Release, replies no longer reach the FSM and raise no faults.
		Assert.Equal(8, pm.Fsm.SentEvents.Count);
		Assert.Empty(Dev.Faults);
	}
}
