/*
 * Tests the peer-to-peer path of the native bridge from end to end. Dev resets the world and
 * catches each outgoing envelope through FB2Native.SendP2P. It then feeds envelopes back in as
 * device callbacks through CallbackJavaFunc. The tests check that a packet sent by a DMGoogleP2P
 * reaches the component registered under its code, one packet per engine step. They also check
 * that packets for unknown or destroyed codes, and packets queued before ResetP2PData, are dropped
 * with no logged exception.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The device's side of the DMNative prefab.</summary>
static class Dev
{
	/// <summary>The exceptions the engine logged since Native().</summary>
	public static List<string> Faults = new List<string>();

	/// <summary>
	/// The static constructor subscribes to Engine.Logged once for the whole process, so Faults
	/// keeps growing across tests unless Native() clears it.
	/// </summary>
	static Dev()
	{
		Engine.Logged += line => { if (line.StartsWith("Exception:")) Faults.Add(line); };
	}

	/// <summary>The DMNative prefab, with the outgoing P2P envelopes caught where the device would take them.</summary>
	public static List<JSONNode> Native()
	{
		World.Fresh();
		Faults.Clear();
		// SendP2P is nulled before InitNative and set only afterwards, so the returned list starts
		// with none of what the prefab might send while it sets itself up.
		FB2Native.SendP2P = null;
		List<JSONNode> sent = new List<JSONNode>();
		FB2Native.InitNative();
		FB2Native.SendP2P = sent.Add;
		return sent;
	}

	/// <summary>The device's reply, as UnitySendMessage("DMNative", "CallbackJavaFunc", json).</summary>
	public static void Device(string json)
	{
		FB2Native.native.gameObject.SendMessage("CallbackJavaFunc", json);
	}

	/// <summary>The device hands on a packet that a peer sent.</summary>
	public static void Delivers(JSONNode envelope)
	{
		// The p2p value is spliced between plain quotes, which is why the first test asserts that
		// an envelope's p2p string holds no double quote.
		Device("{\"method\":\"RecvP2P\",\"p2p\":\"" + envelope["p2p"].Value + "\"}");
	}

	/// <summary>The packet inside an outgoing envelope.</summary>
	public static JSONNode Packet(JSONNode envelope)
	{
		return DMGooglePlay.p2pDecryption(envelope["p2p"].Value);
	}
}

public class P2PTests
{
	[Fact]
	public void APacketSentOnAChannelComesBackToThePeerOfItsCodeOneAFrame()
	{
		List<JSONNode> sent = Dev.Native();
		PPProbe probe = new GameObject("peer").AddComponent<PPProbe>();
		DMGoogleP2P p2p = FB2Native.gpa.MakeP2P(probe.gameObject, "Chan");
		p2p.Send("ppJudgment");
		JSONNode data = JSON.Parse(p2p.MakeData("ppBatting"));
		// Quotes, a backslash and Korean text check that the envelope encoding carries escapes and
		// non-ASCII characters through unchanged.
		data["text"] = "a \"quoted\" \\ 홈런";
		p2p.Send(data);
		Assert.Equal(2, sent.Count);
		Assert.Equal("DMGooglePlay", sent[1]["class"].Value);
		Assert.Equal("SendP2P", sent[1]["method"].Value);
		Assert.DoesNotContain("\"", sent[1]["p2p"].Value);
		foreach (JSONNode e in sent)
			Dev.Delivers(e);
		// Delivery only queues the packet, so nothing reaches the probe until the engine steps.
		Assert.Empty(probe.got);
		Engine.Step(1);
		Assert.Equal("ppJudgment", probe.got[0]["method"].Value);
		Assert.Single(probe.got);
		Engine.Step(1);
		Assert.Equal("a \"quoted\" \\ 홈런", probe.got[1]["text"].Value);
		Assert.Equal("Chan", probe.got[1]["code"].Value);
	}

	[Fact]
	public void UnknownCodesReleasedPeersAndResetQueuesAreDropped()
	{
		List<JSONNode> sent = Dev.Native();
		PPProbe probe = new GameObject("peer").AddComponent<PPProbe>();
		DMGoogleP2P kept = FB2Native.gpa.MakeP2P(probe.gameObject, "Kept");
		GameObject gone = new GameObject("gone");
		FB2Native.gpa.MakeP2P(gone, "Gone");
		// Object.Destroy takes effect at the end of a frame, so the step below is what lets the
		// "Gone" peer be released.
		Object.Destroy(gone);
		Engine.Step(1);
		Assert.Null(FB2Native.gpa.GetP2P("Gone"));
		Assert.Same(kept, FB2Native.gpa.GetP2P("Kept"));
		foreach (string code in new[] { "Gone", "Other" })
			Dev.Device("{\"method\":\"RecvP2P\",\"p2p\":" + DMGoogleP2P.MakeData(code, "ppJudgment") + "}");
		Engine.Step(2);
		Assert.Empty(Dev.Faults);
		kept.Send("ppJudgment");
		Dev.Delivers(sent[0]);
		// The reset comes after delivery but before the step, so the queued packet is discarded.
		FB2Native.native.ResetP2PData();
		Engine.Step(1);
		Assert.Empty(probe.got);
		// The same packet sent after the reset arrives, so the reset empties the queue but keeps
		// "Kept" registered.
		Dev.Device("{\"method\":\"RecvP2P\",\"p2p\":" + DMGoogleP2P.MakeData("Kept", "ppJudgment") + "}");
		Engine.Step(1);
		Assert.Single(probe.got);
	}
}
