/*
 * Tracks one remote peer over a shared UDP socket and layers reliable, ordered delivery on top of
 * it. Outgoing reliable packets get increasing indexes. Incoming packets wait in packets until
 * DequeueList can release them in order. Packets whose guid differs from the peer's are rejected
 * unless their index is 0. Outstanding requests stay in requests until Response removes them, and
 * GetRequest returns those last sent at least requestTime ms ago.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using System.Net;
using DMSocket;
using DMSocketUDP;
using System;

public class ReliablePeer {

	public IPEndPoint ipe;
	public string guid;
	public string id;
	public long lastRecv;
	public bool isAlive = true;

	private SocketUDP sock;
	/// <summary>
	/// Starts at -1 so that the first reliable send gets index 0.
	/// </summary>
	private int sendIndex = -1;

	/// <summary>
	/// This is the last index handed out by DequeueList; -1 means the next index expected is 0.
	/// </summary>
	private int completeIndex = -1;
	private Dictionary<int, JSONNode> packets = new Dictionary<int, JSONNode>();
	private Dictionary<int, RequestPacket> requests = new Dictionary<int, RequestPacket>();

	public ReliablePeer(string id, SocketUDP sock, string guid)
	{
		this.id = id;
		this.sock = sock;
		this.guid = guid;
		// Ticks / 10000 gives milliseconds, the unit shared by lastRecv, requestTime and
		// RequestPacket.time.
		lastRecv = DateTime.Now.Ticks / 10000;
	}

	public static long requestTime = 3000;

	public bool Enqueue(JSONNode json, IPEndPoint ipe)
	{
		int index = CheckPacket (json);
		if (index == -1)
			return false;

		// Indexes that were already delivered are dropped but still return true; a repeat of a
		// waiting index overwrites it.
		if (index > completeIndex)
			packets [index] = json;

		this.ipe = ipe;
		return true;
	}

	public JSONNode[] DequeueList()
	{
		if (packets.Count == 0)
			return null;

		List<JSONNode> list = new List<JSONNode> ();
		// This takes consecutive indexes only: with completeIndex 2 and packets 3, 4 and 6, it
		// returns 3 and 4, and 6 waits for 5.
		int next = completeIndex + 1;

		while (true)
		{
			if (packets.ContainsKey (next))
			{
				list.Add (packets[next]);
				packets.Remove (next);
				completeIndex = next;
				next++;
			}
			else
			{
				break;
			}
		}

		return list.Count == 0 ? null : list.ToArray ();
	}

	public int CheckPacket(JSONNode json)
	{
		int index = json ["index"].AsInt;
		// Index 0 passes with any guid and sets guid if none is set yet; any other index must
		// match guid.
		if (index == 0 && string.IsNullOrEmpty (guid))
			guid = json ["guid"].Value;

		if (json ["guid"].Value != guid && index != 0)
			return -1;

		lastRecv = DateTime.Now.Ticks / 10000;

		return index;
	}

	public bool Response(JSONNode json, IPEndPoint ipe)
	{
		int index = CheckPacket (json);
		if (index == -1)
			return false;

		requests.Remove (index);
		this.ipe = ipe;
		return true;
	}

	public RequestPacket Request(JSONNode json, IPEndPoint ipe)
	{
		this.ipe = ipe;

		int index = json ["index"].AsInt;
		// A repeated index returns the existing entry and leaves its timestamp untouched.
		if (requests.ContainsKey (index))
			return requests [index];

		json ["guid"] = guid;
		requests [index] = new RequestPacket (json);
		return requests [index];
	}
	#region packet
	public JSONNode MakeResponse(string id, int index)
	{
		JSONNode response = new JSONClass ();
		response ["id"] = id;
		response ["index"] = index.ToString();
		response ["guid"] = guid;
		return response;
	}

	public JSONNode MakePacket(string method, string code)
	{
		JSONNode response = new JSONClass ();
		response ["id"] = id;
		response ["method"] = method;
		response ["code"] = code;
		response ["guid"] = guid;
		return response;
	}

	public static JSONNode MakePacket(string id, string method, string code, string guid = null)
	{
		JSONNode response = new JSONClass ();
		response ["id"] = id;
		response ["method"] = method;
		response ["code"] = code;
		if(!string.IsNullOrEmpty(guid))
		response ["guid"] = guid;
		return response;
	}
	#endregion packet

	#region send

	public void Send(JSONNode json, IPEndPoint ipe, Socket.eFlag flag)
	{
		if (flag == Socket.eFlag.udpReliable)
			json ["index"] = (++sendIndex).ToString ();

		sock.Send (json, ipe, flag);
	}

	#endregion send

	#region check

	public JSONNode[] GetRequest()
	{
		List<JSONNode> list = new List<JSONNode> ();
		try
		{
			if (requests.Count == 0)
				return null;

			long now = DateTime.Now.Ticks / 10000;
			foreach(KeyValuePair<int, RequestPacket> kv in requests)
			{
				if (kv.Value == null)
					continue;
				
				// time starts at 0, so a new request is due on its first check and then every
				// requestTime ms.
				if (now - kv.Value.time < requestTime)
					continue;

				kv.Value.time = now;
				list.Add (kv.Value.json);
			}
		}
		catch(Exception)
		{

		}

		return list.Count == 0 ? null : list.ToArray ();
	}

	public class RequestPacket
	{
		public long time;
		public JSONNode json;

		public RequestPacket(JSONNode json)
		{
			this.json = json;
		}
	}
	#endregion check


}
