/*
 * Relays room events from FB2Native into a PlayMaker state machine. InitRoom must run first: it
 * finds the FSM named fsmName on this object and makes this object the only receiver registered
 * with FB2Native.native. Each handler stores the incoming JSON at the storeResult path and then
 * fires the matching "ROOM / ..." event.
 */
using UnityEngine;
using DMSimpleJSON;
using static DMDelagate;
public class FsmRoom:MonoBehaviour 
{
	PlayMakerFSM fsm;
	public string fsmName = "FSM";
	public string storeResult = "/DB/temp/result";

	public void InitRoom()
	{
		
		fsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, fsmName);

		// Existing receivers are cleared first, so an earlier registered object stops getting
		// these callbacks.
		FB2Native.native.RemoveReciveAll ();
		FB2Native.native.AddRecive (gameObject);
	}
	public void Release()
	{
		FB2Native.native.RemoveReciveAll ();
	}
	void onJoinedRoom(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onJoinedRoom");
	}
	void onJoinPlayer(JSONNode json)
	{
		
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onJoinPlayer");
	}
	void onRoomCreated(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onRoomCreated");
	}

	void onRoomConnected(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onRoomConnected");
	}

	void onPeersConnected(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onPeersConnected");
	}
	void onLeftRoom(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onLeftRoom");
	}
	void onGPGFailed(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onGPGFailed");
	}

	void onPeerLeft(JSONNode json)
	{
		JsonPlaymaker.SetJsonFromKey (null, storeResult, json);
		fsm.SendEvent ("ROOM / onPeerLeft");
	}
}
