/*
 * Joins a peer-to-peer match through FB2Native.gpa and DMGooglePlay. JoinGame starts CreateGame:
 * it registers this object as the sole receiver, replaces any "CreateRoom" P2P peer, leaves any
 * current room, resets, creates the room for the given id, then enables Update as a timeout. Room
 * callbacks reset the timer. Once the room is complete with at least two participants, one start
 * packet is sent. Receiving the peer's start packet answers with a start packet, stops the
 * timeout, unregisters and sends "ok" to the FSM. If no room event comes within waitTime, Update
 * sends "error" and leaves the room.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class RoomManager2 : MonoBehaviour
{
	private float time = 0;
	public float waitTime = 10;
	private DMGoogleP2P p2pPeer;

	public static string log = string.Empty;
	void Start()
	{
		// Kept disabled until CreateGame finishes, so the timeout does not run early.
		enabled = false;
	}

	void Update ()
	{
		time += Time.deltaTime;
		// time counts seconds since the last room event, because each callback sets it to 0.
		if(time < waitTime)
		{
			return;
		}
		PlayMakerFSM	fsm	= PlayMakerFSM.FindFsmOnGameObject(gameObject, "FSM");
		fsm.SendEvent( "error" );

        // LeftRoom disables this component before its first yield, so "error" is sent once per
        // timeout.
        StartCoroutine(LeftRoom());
	}

	bool	IsExiting;
	bool	IsRecvStart;
	bool	IsMyStart;
	public void SendNotSwing()
	{
		// Builds a ppBatting packet with state 3 and an unset Swing, then feeds it to the local
		// receive path instead of sending it.
		var packet = DMSimpleJSON.JSONNode.Parse(DMGoogleP2P.MakeData("Player", "ppBatting"));
		Hitter.Swing	swingData = new Hitter.Swing();
		packet["state"].AsInt = 3;
		swingData.Write(packet);

		DMGooglePlay.instance.GooRecvP2P(packet);
	}

    public IEnumerator LeftRoom()
    {
        IsExiting = true;
        enabled = false;
		DMGooglePlay	gps = FB2Native.gpa;
        if (FB2Native.gpa.IsConnectedRoom)
        {
            FB2Native.gpa.LeftRoom();
        }
        
        // Receivers and flags are cleared only after the room reports it is disconnected.
        while (gps.IsConnectedRoom)
        {
            yield return null;
        }

		FB2Native.native.RemoveRecive(gameObject);
		IsExiting = false;
		IsRecvStart = false;
		IsMyStart = false;
    }

	public void ExitGame()
	{
		StartCoroutine(LeftRoom());
	}
    
    public void JoinGame(DMSimpleJSON.JSONNode json)
    {
		log = "JoinGame";
        StartCoroutine( CreateGame(json["unique"].AsInt) );
	}

    IEnumerator CreateGame(int roomID)
    {
        time = 0;
        IsExiting = false;
		IsRecvStart = false;
		IsMyStart = false;
        DMGooglePlay gps = FB2Native.gpa;

        // Drops all other receivers so only this object gets room callbacks.
        FB2Native.native.RemoveReciveAll();
        FB2Native.native.AddRecive(gameObject);

        p2pPeer = DMGooglePlay.instance.GetP2P("CreateRoom");
        if (p2pPeer != null)
            DMGooglePlay.instance.ReleaseP2P(p2pPeer);

		p2pPeer = FB2Native.gpa.MakeP2P(gameObject, "CreateRoom");

        // Waits for any pending connection, leaves a connected room, and waits until it has left
        // before Reset and CreateRoom.
        while (gps.IsConnecttingRoom)
        {
            yield return null;
        }

        if (gps.IsConnectedRoom)
        {
            gps.LeftRoom();
        }

        while (gps.IsConnectedRoom)
        {
            yield return null;
        }

        gps.Reset();
        FB2Native.gpa.CreateRoom(0, roomID);
        enabled = true;
    }

    void onJoinedRoom(DMSimpleJSON.JSONNode json)
    {
        time = 0;
    }

    void onRoomCreated(DMSimpleJSON.JSONNode json)
    {
        time = 0;
    }

    void onPeerLeft(DMSimpleJSON.JSONNode json)
    {
        // A peer leaving is reported only after the match has started and only while not exiting
        // on purpose.
        if (IsRecvStart && !IsExiting)
        {
            PlayMakerFSM.FindFsmOnGameObject(gameObject, "Recv").SendEvent("UDP / ivLeftFriend");
        }
    }

    void onGPGFailed(DMSimpleJSON.JSONNode json)
    {
        if (IsRecvStart && !IsExiting)
        {
            PlayMakerFSM.FindFsmOnGameObject(gameObject, "Recv").SendEvent("UDP / ivLeftFriend");
        }
    }

    public void NullSend(DMSimpleJSON.JSONNode json)
    {
    }

    void onRoomConnected(DMSimpleJSON.JSONNode json)
    {
        time = 0;
		SendStartGame();
    }

	void SendStartGame()
	{
		DMGooglePlay gps = FB2Native.gpa;
		// Needs a joined player, a complete room and at least two participants. IsMyStart limits
		// this path to one packet until CreateGame or LeftRoom clears it.
		if(IsExiting || !gps.IsJoinPlayer || !gps.IsCompleteRoom || gps.participants.Count < 2)
		{
			return;
		}
		if(!IsMyStart)
		{
			SendStartPacket();
			IsMyStart = true;
		}
	}

    void onJoinPlayer(DMSimpleJSON.JSONNode json)
    {
        time = 0;
		SendStartGame();
    }

    public void SendStartPacket()
    {
        DMSimpleJSON.JSONNode packet = DMSimpleJSON.JSONNode.Parse(p2pPeer.MakeData("ppStartGame"));

		// Carries this user's id from the tables.
		packet["playerId"] = Tables.rootJson["user"]["id"].Value;

        p2pPeer.Send(packet);

    }

    void ppStartGame(DMSimpleJSON.JSONNode json)
    {
        // Only the first start packet counts; later ones are ignored.
        if (IsRecvStart || IsExiting)
        {
            return;
        }

        // Replies with our own start packet even if one went out already, so the peer also
        // receives a start.
        SendStartPacket();
        enabled = false;
        FB2Native.native.RemoveRecive(gameObject);
        IsRecvStart = true;
        PlayMakerFSM.FindFsmOnGameObject(gameObject, "FSM").SendEvent("ok");
    }
	
}
