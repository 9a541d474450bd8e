/*
 * Replays the path recorded by _BallFly, one entry per physics step. Each step copies the entry's
 * pose and sends a state to _Ball.curBall: hitLandFirst at pathHitFirst, flyFalldownFirst at
 * pathFallDown, and flying otherwise. When the replay catches up with the recording, it holds
 * until IsFlyEnd, then sends flyEnd and stops. ActiveBallPath advances 1 + skipPath steps at once
 * and consumes skipPath.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class _BallFlyObject : MonoBehaviour {

	[HideInInspector]
	public bool IsFalldown, IsHitFirst,IsFlyEnd;

	_BallFly fly;
	private int pathIndex;
	[HideInInspector]
	public int skipPath;

	public void ActiveBallPath(_BallFly fly ) 
	{
		this.fly = fly;
		gameObject.SetActive(true);
		enabled = true;
		IsFalldown = false;
		IsHitFirst = false;
		IsFlyEnd = false;
		pathIndex = -1;

		int count = fly.pathCount-1;
		if(pathIndex < count) {
			PathUpdate();
		}
		
		int idx = -1;
		
		while( (++idx) <skipPath ) {
			if(pathIndex < count) {
				PathUpdate();
			}
		}
		skipPath = 0;
	}

	void FixedUpdate() 
	{
		PathUpdate ();
	}

	private void PathUpdate() {

		pathIndex ++;

		// Playback stays one entry behind the recording. With pathCount 5, indexes 0 to 3 are
		// applied and index 4 is retried. At flight end, playback stops on index 3.
		if(pathIndex+1 >= fly.pathCount) {
			
			//最終次フレームの前フレームの変化を
			//殺しきる
			if(fly.IsFlyEnd) {
				enabled = false;
				if(fly.IsHitFirst && fly.pathHitFirst == pathIndex ) {
					IsHitFirst = true;
					_Ball.curBall.SendMessage("SetState",_Ball.eState.hitLandFirst );
				}
				IsFlyEnd = true;
				_Ball.curBall.SendMessage("SetState",_Ball.eState.flyEnd );
			}
			pathIndex--;
			return;
		}


		if(fly.IsHitFirst && fly.pathHitFirst == pathIndex ) {
			IsHitFirst = true;
			_Ball.curBall.SendMessage("SetState",_Ball.eState.hitLandFirst );
		}
		else if(fly.IsFalldown && fly.pathFallDown == pathIndex ) {
			IsFalldown = true;
			_Ball.curBall.SendMessage("SetState",_Ball.eState.flyFalldownFirst );
		}else{
			_Ball.curBall.SendMessage("SetState",_Ball.eState.flying );
		}

		_BallFly.PathWay path = fly.pathWay[pathIndex];
		transform.position = path.coor;
		transform.rotation = path.angle;
	}

}
