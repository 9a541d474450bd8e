/*
 * Matchmaking for a two-player online game. It derives a room ID from the user's progress plus a
 * platform offset, leaves any current room, creates the new one and trades "ppStartGame" packets
 * with the peer. Receiving the peer's packet calls methodSuccess. Update acts as a timeout: while
 * the component is enabled and no start has been exchanged, time accumulates, and after waitTime
 * it leaves the room and calls methodFailed. The on- handlers reset that timer and push the
 * handshake forward, and MakeStartPacket decides which side is PlayerA.
 */
using DMSimpleJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreateRoom : MonoBehaviour {
	public static CreateRoom instance;

	DMGoogleP2P p2pPeer;

	public int roomIdInterStart;

	public float waitTime = 10f;

	public int roomIdStageAdd = 1;

	/// <summary>
	/// Indexed by the current map number, so only values 0–3 are valid.
	/// </summary>
	public int[] roomIdMapAdd = new int[ 4 ] { 0 , 100 , 100 , 100 };

	public int roomIdProStart = 6000;
	public int roomIdProAdd = 1;

	public int beginnerLevel = 1;

	/// <summary>
	/// Set to "platform/net" times 10000, so each net value gets its own range of room IDs.
	/// </summary>
	private int patch;

	[HideInInspector] public DMDelagate.Callback methodSuccess;
	[HideInInspector] public DMDelagate.Callback methodFailed;

	[HideInInspector] public float time;
	PlayerData.eRoom roomType;
	string stageName = string.Empty;
	string stageNameEnemySelect = string.Empty;

	/// <summary>
	/// While true, the join and start handlers ignore callbacks; it is set while leaving or
	/// resetting a room and after the handshake.
	/// </summary>
	bool IsDisable;

	[HideInInspector] public List<string> logList = new List<string>();
	List<string> errorList = new List<string>();

	[HideInInspector] public bool IsMyStart;
	/// <summary>
	/// Set once the start handshake is complete; it stops the timeout and changes what onPeerLeft
	/// does.
	/// </summary>
	[HideInInspector] public bool IsSendStart;
	[HideInInspector] public bool IsRecvStart;

	string enemyID = string.Empty;
	
	void Awake(){
		DMScene.DontDestroyOnScene( gameObject );
		instance = this;
	}
	
	void Start(){
		patch = Tables.instance.GetData("platform/net").AsInt * 10000;
		p2pPeer = FB2Native.gpa.MakeP2P( gameObject , "CreateRoom" );
		
		// Keeps the Update timeout off until CreateGame has actually requested a room.
		enabled = false;
	}
	/// <summary>
	/// For example, with patch 10000, a curPro level[0] of 3 gives 10000 + 6000 + 3 = 16003. For
	/// curStage with a start of 0 and current [1, 5], it gives 10000 + 100 + 5 = 10105. Users at or
	/// below beginnerLevel all share patch + 9999.
	/// </summary>
	public int GetRoomID( PlayerData.eRoom room ) {
		JSONClass userList = Tables.instance.GetData( "user" ).AsObject;
		switch( room ) {
			case PlayerData.eRoom.curPro:
				JSONNode level = userList[ "proleague" ][ "current" ].AsArray;
				return patch + roomIdProStart + level[ 0 ].AsInt * roomIdProAdd;
			case PlayerData.eRoom.everybodyPro:
				return patch + 7000;
			case PlayerData.eRoom.curStage:
				int curLevel = Tables.GetLv( Tables.instance.upgradeJson[ "user" ].AsObject , userList[ "exp" ].AsInt );
				if( curLevel <= beginnerLevel ) {
					return patch + 9999;
				}
				JSONNode cur = userList[ "international" ][ "current" ].AsArray;
				return patch + roomIdInterStart + roomIdMapAdd[ cur[ 0 ].AsInt ] + cur[ 1 ].AsInt * roomIdStageAdd;
			case PlayerData.eRoom.everybodyInternational:
				return patch + 8000;
			default:
				return patch + 9000;
		}
	}

	public void JoinGame( bool IsProMode , string stageName , DMDelagate.Callback methodSuccess , DMDelagate.Callback methodFailed ) {
		logList.Clear();
		logList.Add( "JoinGame" );
		// Both names start as our own stage; ppStartGame overwrites the enemy one with the peer's
		// choice.
		this.stageName = this.stageNameEnemySelect = stageName;
		this.methodSuccess = methodSuccess;
		this.methodFailed = methodFailed;
		roomType = (IsProMode ? PlayerData.eRoom.curPro : PlayerData.eRoom.curStage);
		int roomID = GetRoomID( roomType );
		StartCoroutine( CreateGame( roomID ) );
	}

	/// <summary>
	/// The order matters: the flags are reset and callbacks muted, only this object is registered,
	/// any pending connect finishes, the old room is left and fully closed, the state is reset, and
	/// only then is the room created and the timer started.
	/// </summary>
	IEnumerator CreateGame( int roomID ) {
		logList.Add( "CreateGame" );
		time = 0;
		
		IsDisable = true;
		IsMyStart = false;
		IsSendStart = false;
		IsRecvStart = false;
		
		enabled = false;
		enemyID = string.Empty;

		DMGooglePlay gps = FB2Native.gpa;

		FB2Native.native.RemoveReciveAll();
		FB2Native.native.AddRecive( gameObject );

		while( gps.IsConnecttingRoom ) {
			yield return null;
		}
		
		if( gps.IsConnectedRoom ) {
			gps.LeftRoom();
		}
		
		while( gps.IsConnectedRoom ) {
			yield return null;
		}

		gps.Reset();

		IsDisable = false;
		FB2Native.gpa.CreateRoom( 0 , roomID );

		enabled = true;
	}

	/// <summary>
	/// The receiver is unregistered only after the room is closed. The callback may be null.
	/// </summary>
	public IEnumerator LeftRoom( DMDelagate.Callback callback ) {
		IsDisable = true;

		enabled = false;
		DMGooglePlay gps = FB2Native.gpa;
		if( FB2Native.gpa.IsConnectedRoom ) {
			FB2Native.gpa.LeftRoom();
		}

		while( gps.IsConnectedRoom ) {
			yield return null;
		}

		FB2Native.native.RemoveRecive( gameObject );
		
		if(callback != null ) {
			callback();
		}
	}

	public void ExitGame( DMDelagate.Callback callback ) {
		StartCoroutine( LeftRoom( callback ) );
	}

	void Update(){
		if( IsSendStart ) {
			return;
		}

		time += Time.deltaTime;

		// LeftRoom disables the component before its first yield, so this fires only once per
		// timeout.
		if( time >= waitTime ) {
			StartCoroutine( LeftRoom( methodFailed ) );
		}
	}
	private void onJoinedRoom( JSONNode json){
		logList.Add( "onJoinedRoom" );
		time = 0;
		if( IsDisable ) {
			return;
		}
	}
	
	private void onRoomCreated( JSONNode json){
		logList.Add( "onRoomCreated" );
		time = 0;
		if( IsDisable ) {
			return;
		}
	}
	
	/// <summary>
	/// After the handshake, a departing peer makes us leave and sends are silently discarded.
	/// Before it, clearing IsMyStart lets a start packet go out again to the next player.
	/// </summary>
	private void onPeerLeft( JSONNode json){
		time = 0;
		if( IsSendStart ) {	
			DMGooglePlay gps = FB2Native.gpa;
			if( gps.IsConnectedRoom ) {
				gps.LeftRoom();
			}
			FB2Native.SendP2P = NullSend;
		} else {
			IsMyStart = false;
		}
	}
	private void onGPGFailed( JSONNode json){
		// Once the peer's start has been received, platform failures no longer raise the network
		// error event.
		if( IsRecvStart ) {
			return;
		}
		PlayMakerFSM.FindFsmOnGameObject( GameObject.Find( "/DMNetwork" ) , "FSM" ).SendEvent("NET / WEB ERROR" );
	}

	public void NullSend( JSONNode json ) {}

	private void onRoomConnected( JSONNode json){
		logList.Add( "onRoomConnected" );
		time = 0;
		SendStartGame();
	}
	
	private void onJoinPlayer( JSONNode json){
		logList.Add( "onJoinPlayer" );
		time = 0;
		SendStartGame();
	}
	
	private void SendStartGame() {
		if( IsDisable ) {
			return;
		}

		DMGooglePlay gps = FB2Native.gpa;

		// All three must hold: a player has joined, the room is complete and there are at least
		// two participants. IsMyStart then limits this to one send.
		if( !gps.IsJoinPlayer || !gps.IsCompleteRoom || gps.participants.Count < 2 ) {
			return;
		}
		
		if( !IsMyStart ) {
			SendStartPacket();
			time = 0;
			IsMyStart = true;
		}
	}

	public void SendStartPacket() {
		JSONNode send = JSON.Parse( p2pPeer.MakeData( "ppStartGame" ) );
		send[ "playerId" ] = Tables.rootJson[ "user" ][ "id" ].Value;
		send[ "stageName" ] = stageName;

		p2pPeer.Send( send );
	}

	private void onLog( JSONNode json){
		logList.Add( (string)json[ "message" ] );
	}

	private void onErrorLog( JSONNode json){
		errorList.Add( "error:" + (string)json[ "message" ] );
	}

	/// <summary>
	/// IsRecvStart makes this run once. We reply with our own start packet, so the peer gets one
	/// even if ours went out earlier, then record the enemy, stop the timeout, report success and
	/// stop receiving.
	/// </summary>
	private void ppStartGame( JSONNode json ) {
		if( IsDisable || IsRecvStart ) {
			return;
		}

		SendStartPacket();

		enemyID = (string)json[ "playerId" ];
		stageNameEnemySelect = (string)json[ "stageName" ];
		IsSendStart = true;
		
		IsDisable = true;
		
		enabled = false;

		methodSuccess();
		FB2Native.native.RemoveRecive( gameObject );
		IsRecvStart = true;
	}
	
	public void MakeStartPacket( string jsPath ) {
		IsSendStart = true;
		IsDisable = true;
		enabled = false;

		JSONNode json = DMWeb.DMWebPeer.MakeJson( "weStartGame" );

		int count = -1;
		// Participants are sorted by key, with their original index as the value. count becomes
		// our position in that sorted order. For example, ["b", "a"] with myIndex 0 sorts to a(1),
		// b(0), giving count 1, so the enemy becomes PlayerA and their stage is used.
		SortedList sortList = new SortedList();
		foreach( var s in DMGooglePlay.instance.participants ) {
			sortList.Add( s , (++ count) );
		}
		
		count = -1;
		int myIndex = (int)DMGooglePlay.instance.participantMyIndex;
		foreach( int index in sortList.Values ) {
			count ++;
			if( index == myIndex ) {
				break;
			}
		}

		if( count == 0 || string.IsNullOrEmpty( enemyID ) ) {
			json[ "PlayerA" ] = Tables.rootJson[ "user" ][ "id" ].Value;
			json[ "PlayerB" ] = enemyID;
			json[ "stage" ] = stageName;
		}else{
			json[ "PlayerA" ] = enemyID;
			json[ "PlayerB" ] = Tables.rootJson[ "user" ][ "id" ].Value;
			json[ "stage" ] = stageNameEnemySelect;
		}

		JsonPlaymaker.SetJsonFromKey( null , jsPath , json );
	}
	
	/// <summary>
	/// Builds a ppBatting message with state 3 and a default Swing, then feeds it into the local
	/// receive path rather than sending it to the peer.
	/// </summary>
	public void SendNotSwing(){
		JSONNode json = JSONNode.Parse( DMGoogleP2P.MakeData( "Player" , "ppBatting" ) );

		Hitter.Swing swing = new Hitter.Swing();

		json[ "state" ].AsInt= 3;
		
		swing.Write( json );
		
		DMGooglePlay.instance.GooRecvP2P( json );
	}
}
