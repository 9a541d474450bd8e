/*
 * Moves the hit ball with a Rigidbody and records its position and rotation in pathWay on each
 * physics step. It marks the step where the ball starts falling and the step of first ground
 * contact. It sets IsFlyEnd when the ball is grounded and nearly still. SetAcceleration resets
 * this state and records the first sample at once. _BallFlyObject then replays pathWay.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class _BallFly : MonoBehaviour {

    [HideInInspector]
	public Transform ball;

	[HideInInspector]
	public bool IsFalldown, IsHitFirst,IsFlyEnd;

	public class PathWay {
		public Vector3 coor;
		public Quaternion angle;

		public PathWay(Vector3 coor, Quaternion angle) {
			this.coor = coor;
			this.angle = angle;
		}

		public bool EqualVector(Vector3 coor,float epsilon) {
			return Mathf.Abs(this.coor.x - coor.x) <= epsilon &&
                Mathf.Abs(this.coor.y - coor.y) <= epsilon &&
                Mathf.Abs(this.coor.z - coor.z) <= epsilon;
		}
	}

	public static Transform curBallTM;

	[HideInInspector]
	public int pathCount;
	[HideInInspector]
	public int pathHitFirst;
	[HideInInspector]
	public int pathFallDown;
	[HideInInspector]
	public List<PathWay> pathWay = new List<PathWay>();


	public float stopVelocity=0.4f; //速度の停止判定の閾値
	public float stopAngular = 0.2f; //角速度の停止判定の閾値
	public float epsilon = 0.1f;	 //座標の停止判定の閾値
	public float maxStopTime = 3.0f; //停止判定とする時間の閾値
	private Vector3 oldPosition;    //一つ前の座標
	private bool IsCollision;      //地面に接触したか
	private float stopTime;         //停止時間
	private int colliderCount;  // コライダーの総数

	public void SetAcceleration( float speedKm, Vector3 ballPosition, Quaternion ballAngle) 
	{
		ball = transform;

		Vector3 dir = transform.forward;
		
		ball.rotation = ballAngle;
		ball.position = ballPosition;
		// This converts km/h to m/s: 144 km/h gives 40 m/s.
		ball.GetComponent<Rigidbody>().velocity = dir * speedKm/3.6f;
		ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

		// パスの初期化
		pathWay.Clear();
		pathCount = 0;
		pathHitFirst = 0;
		pathFallDown = 0;

		// フラグの初期化
		IsHitFirst = false;
		IsFalldown = false;
		IsFlyEnd   = false;
		IsCollision = false;

		// コライダー数の初期化
		colliderCount = 0;

		// 判定値の初期化
		epsilon = 0.1f;
		// Inspector values of epsilon and maxStopTime are reset here on every launch.
		maxStopTime = 3.0f;
		stopTime = 0.0f;

		enabled = true;
		oldPosition = Vector3.zero;

		// パスの1フレーム目の初期化
		FixedUpdate();


	}

	void FixedUpdate() 
	{
		// 地面に当たったら、当たった時間にパスを修正
		if (IsCollision) {
			// Contact flags are applied on the step after they are raised. pathHitFirst then
			// indexes the first sample recorded after the contact.
			pathHitFirst = pathCount;
			IsCollision = false;
		}

		Vector3  velocity = ball.GetComponent<Rigidbody>().velocity;
		float squaredAngularVelocity = Vector3.Dot(ball.GetComponent<Rigidbody>().angularVelocity,ball.GetComponent<Rigidbody>().angularVelocity);
		float squaredVelocity = Vector3.Dot(velocity,velocity);


		// パスの判別
		if (!IsFalldown && velocity.y < 0.0f ) {
			// 落下開始
			IsFalldown = true;
			// Because this is an else-if, the stop test is skipped on the step where falling
			// starts. Stopping needs contact, colliderCount above zero and squared speeds under
			// the squared limits: 0.4 gives 0.16.
			pathFallDown = pathCount;
		} else if ( IsHitFirst && colliderCount > 0 && squaredAngularVelocity < stopAngular*stopAngular &&
			squaredVelocity < stopVelocity*stopVelocity ) {
			// 停止
			IsFlyEnd = true;
			enabled = false;
		}

		// 球の座標,回転を記録
		if( pathCount == 1 && pathWay[0].EqualVector(ball.position,0.01f) ) { return; }
		if(pathWay.Count == pathCount) {
			pathWay.Add( new PathWay(ball.position, ball.rotation) );
		} else {
			pathWay[pathCount] = new PathWay(ball.position, ball.rotation);
		}
		pathCount ++;

		// 球が止まっているか確認
		CheckStop(ball.position);
	}

	/// <summary>
	/// 球が止まっているか確認する
	/// </summary>
	/// <param name="ballPosition"></param>
	public void CheckStop(Vector3 ballPosition) {
		// 一つ前の座標と比べて、停止しているか確認する
		if (Mathf.Abs (ballPosition.x - oldPosition.x) <= epsilon &&
			Mathf.Abs (ballPosition.y - oldPosition.y) <= epsilon &&
			Mathf.Abs (ballPosition.z - oldPosition.z) <= epsilon) {
			// 座標に変化がない場合は 、停止時間を加算
			stopTime += Time.fixedDeltaTime;

			// 指定時間以上、座標に変化がない場合、停止している扱いとする
			if (stopTime >= maxStopTime) {
				// 座標に変化がない場合、地面に当たった扱いとする
				if(!IsHitFirst) {
					IsCollision = true;
				}
				IsHitFirst = true;
			}
		} else {
			// 座標が変化したら、停止時間をリセット
			stopTime = 0.0f;
		}

		// 次フレームの確認のために、現在の座標をメモしておく
		oldPosition = ballPosition;
	}

	public void ColliderGround(Collision collision)
	{
		// Only the first contact raises IsCollision, so pathHitFirst is set once per flight.
		if(!IsHitFirst) {
			IsCollision = true;
		}
		IsHitFirst = true;
	}

	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	void OnCollisionEnter(Collision collision) {
		// colliderCount tracks current contacts, and the stop test needs at least one.
		colliderCount ++;
	}

	/// <summary>
	/// Raises the collision exit event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	void OnCollisionExit(Collision collision) {
		colliderCount --;
	}
}
