using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using DMSimpleJSON;

/// <summary>
/// The bridge to the device's real-time rooms (a component of the DMNative prefab). It keeps the
/// room state from the device's replies, which reach it through DMNative.CallbackJavaFunc
/// ({"method":"onRoomConnected","participants":["id",...],"myIndex":0}, ...), sends room requests
/// to the device, and hands each received P2P packet {"code","method",...} to the channel
/// registered under its code.
/// </summary>
public class DMGooglePlay : MonoBehaviour
{
	public static DMGooglePlay instance;

	public bool IsConnecttingRoom;
	public bool IsConnectedRoom;
	public bool IsCompleteRoom;
	public bool IsJoinPlayer;
	public bool IsLeftRoom;
	public bool IsLeftPeer;
	public List<string> participants = new List<string>();
	public int participantMyIndex;
	public DMDelagate.Callback leftPeer;
	public JSONNode p2pBackup;

	private Dictionary<string, DMGoogleP2P> p2ps = new Dictionary<string, DMGoogleP2P>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The P2P payload as text safe inside a JSON string (Base64 of its UTF-8 bytes).
	/// </summary>
	public static string p2pEncryption(string json)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}

	public static JSONNode p2pDecryption(string p2p)
	{
		return JSONNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p2p)));
	}

	public DMGoogleP2P MakeP2P(GameObject owner, string code)
	{
		DMGoogleP2P p2p = owner.AddComponent<DMGoogleP2P>();
		p2p.Init(code);
		p2ps[code] = p2p;
		return p2p;
	}

	public DMGoogleP2P GetP2P(string code)
	{
		DMGoogleP2P p2p;
		return p2ps.TryGetValue(code, out p2p) ? p2p : null;
	}

	public void ReleaseP2P(DMGoogleP2P p2p)
	{
		if(p2p != null && GetP2P(p2p.code) == p2p)
		{
			p2ps.Remove(p2p.code);
		}
	}

	/// <summary>
	/// A packet of an unknown code is dropped.
	/// </summary>
	public void GooRecvP2P(JSONNode p2p)
	{
		DMGoogleP2P peer = GetP2P(p2p["code"].Value);
		if(peer == null)
		{
			return;
		}
		peer.gameObject.SendMessage(p2p["method"].Value, p2p, SendMessageOptions.DontRequireReceiver);
	}

	public void CreateRoom(int variant, int roomID)
	{
		IsConnecttingRoom = true;
		JSONNode json = DMNative.MakeJson("DMGooglePlay", "CreateRoom");
		json["variant"].AsInt = variant;
		json["roomID"].AsInt = roomID;
		FB2Native.native.SendNative(json);
	}

	public void LeftRoom()
	{
		FB2Native.native.SendNative(DMNative.MakeJson("DMGooglePlay", "LeftRoom"));
	}

	public void Reset()
	{
		IsCompleteRoom = false;
		IsJoinPlayer = false;
		IsLeftRoom = false;
		IsLeftPeer = false;
		participants.Clear();
		FB2Native.native.SendNative(DMNative.MakeJson("DMGooglePlay", "Reset"));
	}

	void SetParticipants(JSONNode json)
	{
		if(json["participants"].AsArray == null)
			return;
		participants.Clear();
		foreach(JSONNode id in json["participants"].Childs)
		{
			participants.Add(id.Value);
		}
		participantMyIndex = json["myIndex"].AsInt;
	}

	void onRoomCreated(JSONNode json)
	{
		IsConnecttingRoom = false;
		IsConnectedRoom = true;
		SetParticipants(json);
	}

	void onJoinedRoom(JSONNode json)
	{
		onRoomCreated(json);
	}

	void onJoinPlayer(JSONNode json)
	{
		IsJoinPlayer = true;
		SetParticipants(json);
	}

	void onPeersConnected(JSONNode json)
	{
		SetParticipants(json);
	}

	void onRoomConnected(JSONNode json)
	{
		IsCompleteRoom = true;
		SetParticipants(json);
	}

	void onPeerLeft(JSONNode json)
	{
		IsLeftPeer = true;
		SetParticipants(json);
		if(leftPeer != null)
		{
			leftPeer();
		}
	}

	void onLeftRoom(JSONNode json)
	{
		IsLeftRoom = true;
		IsConnecttingRoom = false;
		IsConnectedRoom = false;
		IsCompleteRoom = false;
	}

	void onGPGFailed(JSONNode json)
	{
		IsConnecttingRoom = false;
		IsConnectedRoom = false;
	}
}
