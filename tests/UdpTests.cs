/*
 * Tests SocketUDP by routing every datagram of two peers through a relay socket the test owns, so
 * the test can drop, reorder, duplicate or delay packets by hand. UdpPair builds the pair and its
 * handshake. Take reads what the peers send to the relay, To forwards a chosen datagram, and Recv
 * drains what a peer hands on. The tests cover reliable delivery with resends, keep-alives and
 * dead detection, and refusal of packets from another session guid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DMSimpleJSON;
using DMSocketUDP;
using Xunit;
using Flag = DMSocket.Socket.eFlag;

/// <summary>
/// Two SocketUDP peers on 127.0.0.1 that both talk to the test's relay socket (a free port), so the
/// test decides which datagram reaches the other side, when, and how often.
/// </summary>
sealed class UdpPair : IDisposable
{
	public readonly Socket relay = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
	public readonly SocketUDP A, B;
	public EndPoint a, b;
	public object deadB = "alive";

	public UdpPair(int aliveA, int deadCheckB)
	{
		// Port 0 lets the OS pick a free port, which both peers then use as their only
		// destination.
		relay.Bind(new IPEndPoint(IPAddress.Loopback, 0));
		int port = ((IPEndPoint)relay.LocalEndPoint).Port;
		A = new SocketUDP("a", false, aliveA, 0, null);
		// B reports its dead state through this callback; deadB starts as "alive", so a test can
		// tell whether a value was reported.
		B = new SocketUDP("b", false, 0, deadCheckB, o => deadB = o);
		// One session: the other side carries the guid of the side that starts it.
		B.peer.guid = A.peer.guid;
		A.Connect(port, "127.0.0.1");
		B.Connect(port, "127.0.0.1");
		A.Send(A.peer.MakePacket("hello", string.Empty), null, Flag.None);
		A.SendUpdate();
		// The first datagram from A gives A's endpoint, which is where the relay later forwards
		// packets meant for A.
		a = Take(1)[0].Key;
		B.Send(B.peer.MakePacket("hello", string.Empty), null, Flag.None);
		B.SendUpdate();
		// A keep-alive of A may come first.
		for (int i = 0; i < 3 && (b == null || b.Equals(a)); i++)
			b = Take(1)[0].Key;
	}

	/// <summary>The datagrams that reach the relay, until count arrived or ms passed.</summary>
	public List<KeyValuePair<EndPoint, JSONNode>> Take(int count, int ms = 2000)
	{
		var list = new List<KeyValuePair<EndPoint, JSONNode>>();
		// 65535 bytes covers the largest UDP payload.
		byte[] buf = new byte[65535];
		Stopwatch w = Stopwatch.StartNew();
		while (list.Count < count && w.ElapsedMilliseconds < ms)
		{
			// Poll waits 20000 microseconds (20 ms), so the deadline is rechecked often, and fewer
			// than count datagrams come back when time runs out.
			if (!relay.Poll(20000, SelectMode.SelectRead))
				continue;
			EndPoint from = new IPEndPoint(IPAddress.Any, 0);
			int n = relay.ReceiveFrom(buf, ref from);
			list.Add(new KeyValuePair<EndPoint, JSONNode>(from, JSON.Parse(Encoding.UTF8.GetString(buf, 0, n))));
		}
		return list;
	}

	public void To(EndPoint to, JSONNode json)
	{
		relay.SendTo(Encoding.UTF8.GetBytes(json.ToString()), to);
	}

	/// <summary>What the peer hands on, until count packets came or a second passed.</summary>
	public static List<JSONNode> Recv(SocketUDP peer, int count, int ms = 1000)
	{
		var got = new List<JSONNode>();
		Stopwatch w = Stopwatch.StartNew();
		do
		{
			// The do-while always makes at least one RecvUpdate call, so a count of 0 still
			// processes whatever has arrived.
			Assert.True(peer.RecvUpdate(null, (json, ipe, o) => got.Add(json)));
			if (got.Count < count)
				Thread.Sleep(5);
		} while (got.Count < count && w.ElapsedMilliseconds < ms);
		return got;
	}

	public void Dispose()
	{
		relay.Close();
	}
}

public class UdpTests
{
	static JSONNode Packet(string json)
	{
		return JSON.Parse(json);
	}

	[Fact]
	public void ReliablePacketsArriveOnceInOrderAfterLossAndReorderingAndAreAcknowledged()
	{
		// requestTime is static, so it is saved here and restored in finally to keep other tests
		// on their usual resend delay.
		long was = ReliablePeer.requestTime;
		ReliablePeer.requestTime = 400;
		try
		{
			using UdpPair p = new UdpPair(0, 0);
			for (int i = 0; i < 3; i++)
			{
				JSONNode move = p.A.peer.MakePacket("move", "Player");
				move["n"].AsInt = i;
				p.A.peer.Send(move, null, Flag.udpReliable);
			}
			Assert.True(p.A.SendUpdate());
			var sent = p.Take(3);
			Assert.Equal(new[] { "0", "1", "2" }, sent.Select(d => d.Value["index"].Value));
			// 1 is lost, 2 comes before 0, and 0 comes twice.
			foreach (int i in new[] { 2, 0, 0 })
				p.To(p.b, sent[i].Value);
			// Only index 0 is expected here: 2 waits for the lost 1, and the second 0 is not
			// handed on again, as the final order check confirms.
			List<JSONNode> got = UdpPair.Recv(p.B, 1);
			p.B.SendUpdate();
			foreach (var ack in p.Take(3))
				p.To(p.a, ack.Value);
			Thread.Sleep(20);
			p.A.RecvUpdate(null, (json, ipe, o) => { });
			p.A.SendUpdate();
			// Inside the 400 ms resend delay, nothing goes out again.
			Assert.Empty(p.Take(1, 50));
			Thread.Sleep(450);
			// After 450 ms only index 1 is resent, because the acknowledgements cleared 0 and 2.
			p.A.SendUpdate();
			var resent = p.Take(2, 300);
			Assert.Equal("1", Assert.Single(resent).Value["index"].Value);
			p.To(p.b, resent[0].Value);
			got.AddRange(UdpPair.Recv(p.B, 2));
			Assert.Equal(new[] { 0, 1, 2 }, got.Select(j => j["n"].AsInt));
			p.B.SendUpdate();
			p.To(p.a, p.Take(1)[0].Value);
			Thread.Sleep(20);
			p.A.RecvUpdate(null, (json, ipe, o) => { });
			Thread.Sleep(450);
			p.A.SendUpdate();
			// Once 1 is acknowledged as well, nothing is left to resend.
			Assert.Empty(p.Take(1, 300));
		}
		finally
		{
			ReliablePeer.requestTime = was;
		}
	}

	[Fact]
	public void KeepAlivesGoOutAndASilentPeerIsDeclaredDead()
	{
		using UdpPair p = new UdpPair(50, 400);
		// 80 ms passes A's 50 ms keep-alive interval.
		Thread.Sleep(80);
		Assert.True(p.A.SendUpdate());
		JSONNode alive = p.Take(1)[0].Value;
		Assert.Equal("alive", alive["method"].Value);
		p.To(p.b, alive);
		Assert.Equal("alive", UdpPair.Recv(p.B, 1)[0]["method"].Value);
		Assert.True(p.B.SendUpdate());
		Assert.Equal("alive", p.deadB);
		// 450 ms without traffic exceeds B's 400 ms dead check, so SendUpdate returns false and
		// the callback receives null.
		Thread.Sleep(450);
		Assert.False(p.B.SendUpdate());
		Assert.Null(p.deadB);
	}

	[Fact]
	public void APacketOfAnotherGuidIsRefusedAndAFailedOneReportsThePeerDead()
	{
		using UdpPair p = new UdpPair(0, 0);
		string own = p.B.peer.guid;
		p.To(p.b, Packet("{\"id\":\"x\",\"n\":\"0\",\"flag\":2,\"index\":\"0\",\"guid\":\"other\"}"));
		p.To(p.b, Packet("{\"id\":\"x\",\"n\":\"1\",\"flag\":2,\"index\":\"1\",\"guid\":\"other\"}"));
		// Of the two packets carrying guid "other", exactly one is expected to be handed on.
		Assert.Single(UdpPair.Recv(p.B, 2, 200));
		p.To(p.b, Packet("{\"id\":\"x\",\"n\":\"2\",\"flag\":2,\"index\":\"1\",\"guid\":\"" + own + "\"}"));
		Assert.Equal("2", UdpPair.Recv(p.B, 1)[0]["n"].Value);
		p.B.SendUpdate();
		// B's acknowledgements name indexes 0 and 1.
		Assert.Equal(new[] { "0", "1" }, p.Take(3, 300).Select(d => d.Value["index"].Value));
		p.To(p.b, Packet("{\"id\":\"x\",\"flag\":1}"));
		// Count 0 still runs one RecvUpdate, which is enough to process the flag 1 packet and
		// report it through the dead callback.
		UdpPair.Recv(p.B, 0);
		Assert.Equal("x", ((JSONNode)p.deadB)["id"].Value);
	}
}
