/*
 * Runs a computer-controlled opponent through a PlayMaker state machine. While this component
 * lives, incoming peer-to-peer JSON goes to RecvJson, which decrypts the payload, stores it at
 * "/DB/AI/PP" and fires the matching "PP / method" event. The FSM then calls the public helpers to
 * classify the ball's position against the strike zone, pick a random pitch target, or simulate a
 * batter's swing. Messages that arrive before Start has found the FSM are held by a coroutine
 * until it exists. Hitting waits for a thrown ball, writes the swing result into the given JSON
 * and raises "GAME / Judgment".
 */
using DMSimpleJSON;
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class AiPlayMaker : MonoBehaviour {
	PlayMakerFSM fsm;
	public string fsmName = "FSM";
	/// <summary>
	/// These are full widths; GetBallArea halves them, so the default 0.42 allows an offset of up
	/// to 0.21 on each axis.
	/// </summary>
	public Vector2 inArea = new Vector2( 0.42f , 0.42f );
	public Vector2 outArea = new Vector2( 0.54f , 0.54f );

	void OnDrawGizmosSelected(){
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube( transform.position , inArea );
		Gizmos.color = Color.green * 0.7f;
		Gizmos.DrawWireCube( transform.position , outArea );
	}

	void Awake(){
		FB2Native.SendP2P = new DMDelagate.CallbackJson( RecvJson );
		Tables.rootJson[ "game" ][ "isAI" ] = "true";
	}
	void Start () {
		// Setting the hook again here means this component keeps it even if another object's Awake
		// replaced it after ours ran.
		FB2Native.SendP2P = new DMDelagate.CallbackJson( RecvJson );
		fsm = PlayMakerFSM.FindFsmOnGameObject( gameObject , fsmName );
		Tables.rootJson[ "game" ][ "isAI" ] = "true";
	}
	public void SetArea( JSONNode area ) {
		inArea = DMData.Json2Vector2( area[ "in" ].AsArray );
		outArea = DMData.Json2Vector2( area[ "out" ].AsArray );
	}
	void OnDestroy(){
		FB2Native.SendP2P = null;
		// Clears the hook and the stored AI data so that nothing reaches a destroyed component.
		JsonPlaymaker.RemoveFromKey( "/DB/AI" , null );
	}
	/// <summary>
	/// Compares the target's x and y offset from the strike zone centre with the half-extents,
	/// checking the inner box first; z is ignored. With the defaults, an offset of (0.25, 0.1)
	/// exceeds 0.21, so it is not "in", but it fits within 0.27, so it gives "border".
	/// </summary>
	public void GetBallArea( JSONClass json ) {
		Vector3 coor = StrikeZone.instance.targetObj.position - StrikeZone.instance.transform.position;

		Vector3 inVec = inArea * 0.5f;
		if( Mathf.Abs( coor.x ) <= inVec.x && Mathf.Abs( coor.y ) <= inVec.y ) {
			json[ "area" ] = "in";
			return;
		}
		
		inVec = outArea * 0.5f;
		if( Mathf.Abs( coor.x ) <= inVec.x && Mathf.Abs( coor.y ) <= inVec.y ) {
			json[ "area" ] = "border";
			return;
		}

		json[ "area" ] = "out";
	}

	public void RecvJson( JSONNode json ) {
		if( fsm == null ) {
			// Before Start, fsm is null, so the message waits in DelayRecvJson, which calls back
			// here once the FSM is found.
			StartCoroutine( "DelayRecvJson" , json );
			return;
		}

		// Replaces the encrypted string in place with the decrypted node, so the data stored and
		// read below is the decoded form.
		json[ "p2p" ] = DMGooglePlay.p2pDecryption( json[ "p2p" ].Value );

		string eventName = "PP / " + json[ "p2p" ][ "method" ].Value;
		// Only events the FSM declares are handled; an unknown method is dropped and nothing is
		// stored.
		foreach( var e in fsm.FsmEvents ) {
			if( e.Name != eventName ) {
				continue;
			}
			JsonPlaymaker.SetJsonFromKey( fsm.Fsm , "/DB/AI/PP" , json[ "p2p" ]);
			fsm.SendEvent( eventName );
			break;
		}
	}
	IEnumerator DelayRecvJson( JSONNode json ) {
		while( fsm == null ) {
			yield return null;
		}
		RecvJson( json );
	}
	
	public void SendPP( JSONNode json ) {
		DMGooglePlay.instance.GooRecvP2P( json );
	}

	/// <summary>
	/// A ball lands on one edge of a box that is 0.01–0.03 larger than the half-zone. For example,
	/// with a half-zone of (0.2, 0.25), case 2 gives x = 0.22 and a random y. A strike lands inside
	/// the zone shrunk by the ball radius.
	/// </summary>
	public void RandomPitchingPosition( JSONNode json ) {
		PlayerData PlayerB = PlayerData.enemy;

		Vector2 coor = DMData.toVector2( StrikeZone.instance.transform.position );
		Vector2 rectZone = StrikeZone.instance.strikeZone * 0.5f;

		if( json[ "isBall" ].AsBool ) {
			Vector2 ballVec = Vector2.zero;
			rectZone.x += Random.Range( 0.01f , 0.03f );
			rectZone.y += Random.Range( 0.01f , 0.03f );

			// The integer overload excludes its upper bound, so this picks one of the four sides,
			// 0–3.
			switch( Random.Range( 0 , 4 ) ) {
				case 0:
					ballVec.x = -rectZone.x;
					ballVec.y = Random.Range( -rectZone.y , rectZone.y);
					break;
				case 1:
					ballVec.y = rectZone.y;
					ballVec.x = Random.Range( -rectZone.x , rectZone.x);
					break;
				case 2:
					ballVec.x = rectZone.x;
					ballVec.y = Random.Range( -rectZone.y , rectZone.y);
					break;
				case 3:
					ballVec.y = -rectZone.y;
					ballVec.x = Random.Range( -rectZone.x , rectZone.x);
					break;
			}
			coor += ballVec;
		}else{
			float ballRadius = PlayerB.GetStat( PlayerData.eStat.pitch , "diameter" ) * 0.5f;
			rectZone.x -= ballRadius;
			rectZone.y -= ballRadius;

			// The random offset is limited to the shrunk rectangle, then jitter scaled by the ball
			// radius is added.
			coor += DMPhysics.LimitRect( DMPhysics.RandomVector2( 0.5f ) , rectZone );
			coor += DMPhysics.RandomVector2( ballRadius );
		}

		json[ "position" ] = DMData.Vector3toJson( coor );
	}

	public void SetBatting( JSONNode json ){
		// Only Whiff, Hit and NotSwing start a coroutine; any other state does nothing.
		switch( (Hitter.eState)json[ "state" ].AsInt ) {
			case Hitter.eState.Whiff:
				StartCoroutine( Hitting( true , true , json.AsObject ) );
				break;
			case Hitter.eState.Hit:
				StartCoroutine( Hitting( true , false , json.AsObject ) );
				break;
			case Hitter.eState.NotSwing:
				StartCoroutine( Hitting( false , true , json.AsObject ) );
				break;
		}
	}

	IEnumerator Hitting( bool IsSwing , bool IsWhiff , JSONClass send ) {
		Pitching pitchingProcess = Player.instance.GetComponent<Pitching>();
		while( pitchingProcess.ball == null || pitchingProcess.ball.ballThrow == null ) yield return null;
		_BallThrow throwBall = pitchingProcess.ball.ballThrow;
		while( !throwBall.IsThrowActive ) yield return null;

		PlayerData PlayerB = PlayerData.enemy;
		// For example, a stat of 0.5 with a table factor of 0.2 gives 1 + 0.1 = 1.1.
		float ImpactDiameter = 1f + PlayerData.user.GetStat( PlayerData.eStat.pitch , "impactDiameter" ) * Tables.rootJson[ "game" ][ "impactDiameter" ].AsFloat;
		// Whiffs use ±1.1, outside the ±0.7 range used for hits; the loop below ends when the
		// predicted ratio falls to this value.
		float yRatio = IsWhiff ? (Random.Range(0 , 2) == 0 ?1.1f : -1.1f ) : Random.Range( -0.7f , 0.7f );

		if( IsSwing ) {
			float zoneRadius = PlayerB.GetStat( PlayerData.eStat.impact , "diameter" ) * ImpactDiameter;
			TouchArea.instance.BatToTarget( throwBall , zoneRadius * 0.5f );
			float battingSpeed = PlayerB.GetStat( PlayerData.eStat.impact , "speed" );
			float impactTime = Batting.instance.GetBattingImpactTime( battingSpeed );

			CapsuleCollider batCapsule = TouchArea.instance.batTM.GetComponentInChildren<CapsuleCollider>();

			bool IsEnd = false;

			// Each fixed step predicts the ball position after impactTime. IsEnd is set by that
			// prediction's callback and is seen on this pass or a later one. The loop also ends if
			// the ball's throw disappears.
			while( true ) {
				_BallThrow ballThrow =  pitchingProcess.ball.ballThrow;
				if( ballThrow == null ) {
					break;
				}

				ballThrow.StartCoroutine( ballThrow.CaclImpactBallPosition( impactTime , ( Vector3 BallCoor ) => {
					float ratio = StrikeZone.instance.GetRatioFromDistance( BallCoor.z );
					if( ratio <= yRatio ) {
						IsEnd = true;
					}
				} ) );

				if( IsEnd ) {
					break;
				}

				yield return new WaitForFixedUpdate();
			}

			Batting.HitCheck( pitchingProcess.ball , impactTime , battingSpeed , batCapsule , ( Hitter.eState STATE , object SWING ) => {
				Hitter.Swing swing = ( SWING as Hitter.Swing );
				switch( STATE ) {
					case Hitter.eState.Empty:
						Debug.LogError( "Invalide" );
						break;
					case Hitter.eState.Whiff:
						break;
					case Hitter.eState.Hit:
						break;
				}

				// A whiff is always reported as 1, whatever HitCheck decided; otherwise the enum
				// value from HitCheck is sent.
				send[ "state" ].AsInt = IsWhiff ? 1 : (int)STATE;

				swing.Write( send );
				
				PlayMakerFSM.FindFsmOnGameObject( gameObject , "FSM" ).SendEvent( "GAME / Judgment" );
			} );
		} else {
			Hitter.Swing swing = new Hitter.Swing();
			
			// State 3 with a default Swing marks a pitch that was not swung at.
			send[ "state" ].AsInt = 3;
			
			swing.Write( send );
			
			PlayMakerFSM.FindFsmOnGameObject( gameObject , "FSM" ).SendEvent( "GAME / Judgment" );
		}
	}
}
