/*
 * Manages one ball's life cycle. Init builds a throw object from _BallData and takes its shared
 * fly objects. Throw looks up a skill and aims the throw object at the strike zone target. MakeFly
 * launches the physics ball, and Fly destroys the throw object so _BallFlyObject replays the
 * recorded path and sends its states back to curBall with SendMessage. SetState tells Catching
 * where the pitch will finish at throwStart, and passes every state to callbackState.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class _Ball : MonoBehaviour {
	public CallbackDelegate callbackState;
	/// <summary>
	/// The ball argument can be null: BallTrail calls this delegate with null.
	/// </summary>
	public delegate void CallbackDelegate(_Ball ball, eState result);

	public enum eState { ballInit,throwStart,throwEnd,hit,hitLandFirst,
		flyStart,flying,flyFalldownFirst,flyEnd, }
	/// <summary>
	/// Init sets this to the newest ball. OnDestroy clears it only while it still points at the
	/// ball being destroyed.
	/// </summary>
	public static _Ball curBall = null;


	


	[HideInInspector]
	public _BallThrow ballThrow;
	[HideInInspector]
	public _BallFly ballFly;
	[HideInInspector]
	public _BallFlyObject ballFlyObj;
	[HideInInspector]
	public Transform ballTM;
	public void Init() {

		var data = _BallData.instance;
		// Each ball gets its own throw object. ballFly and ballFlyObj are shared scene objects,
		// which _BallData.InitScene has already made into instances.
		ballThrow = (Instantiate(data.ballThrowObj) as GameObject).GetComponent<_BallThrow>();
		DMRender.instance.SetTrailShader(ballThrow.gameObject);
		
		ballFly   = _BallData.instance.ballFlyObj.GetComponent<_BallFly>();
		ballFlyObj = _BallData.instance.ballFlyPathObj.GetComponent<_BallFlyObject>();

		// The prefab's name replaces the "(Clone)" name that Instantiate gives.
		ballThrow.name = data.ballThrowObj.name;

		DMRender.instance.SetKeyMaterial(ballThrow.GetComponentInChildren<Renderer>(),"ball");

		ballThrow.gameObject.SetActive(false);

		ballFly.gameObject.SetActive(false);
		ballThrow.transform.parent = transform;
		curBall = this;

		SetState(eState.ballInit);
	}

	void OnDestroy() 
	{
		if(curBall == this){
			curBall = null;
		}
	}
	

	// Ball State
	#region
	public void SetState( eState state ) {
		switch(state) {
		case eState.throwStart :
			if(Catching.instance!=null) {
				Catching.instance.Catch(ballThrow.FinishBallCoor());
			}
			break;

		case eState.throwEnd :
			
			break;
		}


		if(callbackState != null) {
			callbackState( this, state );
		}
	}

	/// <summary>
	/// The int is cast without a range check, so a value outside eState still reaches
	/// callbackState.
	/// </summary>
	public void SetState( int state ) {
		SetState( (eState)state );
	}

	#endregion

	#region Throw
	/// <summary>
	/// A missing skill, or any exception raised while throwing, is logged, and the method returns
	/// null.
	/// </summary>
	public _BallThrow Throw(string skillName, float weight ) {

		try {	
			var findSkill = _BallData.instance.GetSkill(skillName);
			if(findSkill==null) {
				throw new System.Exception("Not Find Skill:"+skillName);
			}
			return Throw(findSkill,findSkill.weight.GetValue(weight),findSkill.speed.GetValue(weight));
		}catch(System.Exception e) {
			Debug.LogError( e.Message );
		}

		return null;
	}

	public _BallThrow Throw(_BallData.PitchingSkill skill, float fianlSkillWeight,float speedKm ){

		// MakeFly later uses this first child's rotation as the hit ball's starting rotation, so
		// Throw must run before MakeFly.
		ballTM = ballThrow.transform.GetChild(0);
		ballThrow.gameObject.SetActive(true);
		ballThrow.transform.parent = transform;

		ballThrow.Init(skill,fianlSkillWeight,speedKm,StrikeZone.instance.targetObj);

		return ballThrow;
	}

	public void SetForceStartCoor(Vector3 start) {
		ballThrow.forceStart = start;
	}


	
	void UpdateThrow() {
		try {
			// A catch finish stops the animation without sending throwEnd. Otherwise throwEnd is
			// sent on every call while the animation is off. Exceptions are swallowed, including
			// the null ballThrow left by Fly.
			if(Catching.instance!=null && Catching.instance.CheckFinish())
			{
				ballThrow.IsAnimation = false;
			}else if(!ballThrow.IsAnimation) 
			{
				SetState(eState.throwEnd);
			}

			if(!ballThrow.IsAnimation) {
				ballThrow.RestorePivot();		
			}		
		}catch(System.Exception ) {
			//NULL by Close object
		}
	}
	#endregion

	#region Hit

	/// <summary>
	/// Sets the hit ball position.
	/// </summary>
	/// <param name="hitBallCoor">Hit ball coor.</param>
	public void SetHitBallPosition(Vector3 hitBallCoor) {
		ballThrow.RestorePivot();		
		ballThrow.IsAnimation=false;
		
		ballThrow.ballCoor.position  =  hitBallCoor;
	}

	
	#endregion

	#region Fly

	/// <summary>
	/// Makes the fly.
	/// </summary>
	/// <returns>The fly.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="angle">Angle.</param>
	/// <param name="speedKM">Speed K.</param>
	public _BallFly MakeFly(Vector3 pos, Vector3 dir,Vector2 angle, float speedKM) {

		ballFly.gameObject.SetActive(true);

		var tm = ballFly.transform;
		tm.position    = pos;
		ballFlyObj.transform.position = pos;
		tm.forward     = dir.normalized;
		// The forward vector is first aimed along dir. The angle in degrees, as radians, then
		// turns it by pitch and yaw relative to that new frame.
		tm.forward     = DMPhysics.MatrixPitchYawToFoward(tm.localToWorldMatrix,Mathf.Deg2Rad*angle.x,Mathf.Deg2Rad*angle.y);

		ballFly.SetAcceleration(speedKM, pos, ballTM.rotation);
		return ballFly;
	}

	/// <summary>
	/// Act ballFly & ballFlyObj, called By PlayMaker
	/// </summary>
	public void Fly() {
		// Once ballThrow is null, Pause and Resume skip the throw object, while Throw and
		// SetHitBallPosition can no longer be used.
		ballThrow.RestorePivot();
		DestroyObject(ballThrow.gameObject);
		ballThrow = null;

		ballFlyObj.ActiveBallPath(ballFly);
		_BallFly.curBallTM = ballFlyObj.transform;
		SetState(eState.flyStart);
	}

	
	#endregion

	public void Pause() {
		// Disabling these components only stops their own updates. For _BallFly this also pauses
		// path recording.
		if(ballThrow) {
			ballThrow.enabled = false;
		}

		if(ballFly) {
			ballFly.enabled = false;
		}
	}
	public void Resume() {
		if(ballThrow) {
			ballThrow.enabled = true;
		}
		
		if(ballFly) {
			ballFly.enabled = true;
		}
	}
}
