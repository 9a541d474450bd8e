/*
 * Runs a looping preview of the current pitch as a trail. Each run places a _BallThrow 1.2 units
 * above the Pitcher and throws it with the Pitcher's skill at timeScale. Once SetState receives
 * throwEnd, Update waits replayTime seconds, then calls Stop and Play to start the next run.
 * Skills missing from _BallData are played through a special prefab with a PlayMaker FSM, and the
 * run waits for the Pitcher to switch skills before it throws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BallTrail : MonoBehaviour {
	static BallTrail _instance;
	public static BallTrail instance {
		get {
			// The getter relies on the instantiated prefab's Awake assigning _instance. That Awake
			// also hides the object until Play.
			if (!_instance) {
				var tm = FB2Resources.assetMng.LoadAsset<DMAssetObject>(
					"Assets/Objects/Ball/BallTrail.prefab");
				tm.Instantiate();
			}
			return _instance;
		}
	}

	public Color trailColor = Color.white;
	public float timeScale = 5;
	_BallThrow ballThrow;

	bool IsSmoothPlay;
	bool IsPlay;

	public _Ball.CallbackDelegate callbackState;

	Dictionary<string,GameObject> specialDic = new Dictionary<string, GameObject>();
	PlayMakerFSM specialFsm;

	void Awake() {
		_instance = this;
		ballThrow = GetComponentInChildren<_BallThrow>();
		gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {
		foreach (var tr in GetComponentsInChildren<TrailRenderer>()) 
		{
			foreach(var mtr in tr.materials) 
			{
				mtr.shader = Shader.Find(mtr.shader.name);
			}
		}
	}

	public void SetTimeScale(float timeScale) {
		this.timeScale = timeScale;
	}

	/// <summary>
	/// If a run is already active, the trail restarts through SmoothPlay, and only one SmoothPlay
	/// runs at a time. Otherwise a new run starts directly.
	/// </summary>
	public void Play() {

		if(IsPlay) {
			if(!IsSmoothPlay) {
				StartCoroutine("SmoothPlay");
			}
		} else {
			gameObject.SetActive(true);
			StartCoroutine(PlayImm() );
		}
	}

	/// <summary>
	/// Setting every trail time to zero for one frame clears the drawn segments. The old trail
	/// therefore does not join the restarted throw. enabled stays false so Update cannot count
	/// toward a replay during the restart.
	/// </summary>
	IEnumerator SmoothPlay() {
		enabled = false;
		IsSmoothPlay = true;
		var trs = GetComponentsInChildren<TrailRenderer>();
		var times = new float[trs.Length];
		for(int i=0; i < trs.Length;++i) {
			times[i] = trs[i].time;
			trs[i].time = 0;
		}
		yield return null;
		for(int i=0; i < trs.Length;++i) {
			trs[i].time = times[i];
		}
		Stop();
		gameObject.SetActive(true);
		StartCoroutine("PlayImm");
		IsSmoothPlay = false;
	}

	IEnumerator PlayImm() {
		// Clearing callbackState and the static curBall first keeps the previous run's listeners
		// from getting this run's states. Update stays idle until the throw is set up.
		callbackState = null;
		_BallThrow.curBall = null;
		enabled = false;
		IsPlay = true;
		IsThrowEnd = false;
		time = 0;
		gameObject.SetActive(true);
		transform.position = Pitcher.instance.transform.position;
		transform.position += new Vector3(0,1.2f,0);

		ballThrow.ballCoor.GetComponent<TrailRenderer>().material.color = trailColor;

		var skillName = Pitcher.instance.GetSkillName();
		var findSkill = _BallData.instance.GetSkill(skillName);
		// A null skill means the Pitcher's skill is not in the pitching table. Its prefab is
		// loaded once, cached in specialDic by skill name and reactivated on later runs.
		if(findSkill == null) {
			_BallThrow.curBall = ballThrow;
			if(!specialDic.ContainsKey(skillName)) {
				var tm = FB2Resources.assetMng.LoadAsset<DMAssetObject>(
					"Assets/Objects/Ball/Special/"+ skillName +".prefab");
				specialDic[skillName] = tm.Instantiate().gameObject;
			}
			specialDic[skillName].SetActive(true);
			specialFsm = specialDic[skillName].GetComponentInChildren<PlayMakerFSM>();
			specialFsm.enabled = true;

			// The loop checks once per frame and ends when the Pitcher's throwSkillName changes.
			// The new name is then used for the throw.
			while(skillName == Pitcher.instance.throwSkillName) 
			{
				yield return null;
			}

			skillName = Pitcher.instance.throwSkillName;
			
			findSkill = _BallData.instance.GetSkill(skillName);
		}

		var weight = Pitcher.instance.throwSkillWeight;
		ballThrow.Init(findSkill,findSkill.weight.GetValue(weight),findSkill.speed.GetValue(weight),StrikeZone.instance.targetObj);
		ballThrow.Throw(transform,transform,timeScale);
		
		ballThrow.ballCoor.GetComponent<Renderer>().enabled = true;
		enabled = true;
	}

	public void Stop() {
		// Deactivating the object at the end also halts the coroutines running on it.
		IsPlay = false;
		StopCoroutine("SmoothPlay");
		StopCoroutine("PlayImm");
		if(ballThrow != null) {
			ballThrow.RestorePivot();
			ballThrow.IsAnimation = false;
		}

		if(specialFsm) {
			specialFsm.gameObject.SetActive(false);
		}
		specialFsm = null;
		foreach(var ani in GetComponentsInChildren<Animation>()) 
		{
			DMScene.DestroyOnScene(ani.gameObject);
		}
		gameObject.SetActive(false);
	}

	public bool IsActiveTrail {
		get { return IsPlay && !isSmoothDisable; }
	}

	[HideInInspector]
	public bool isSmoothDisable {
		get {
			return _isSmoothDisable;
		}
		set {
			// Turning this on detaches the current run's listeners. Update reads it at replay time
			// to skip one replay, then clears it.
			if(value) {
				_BallThrow.curBall = null;
				callbackState = null;
			}
			_isSmoothDisable = value;
		}
	}

	bool _isSmoothDisable;
	bool IsThrowEnd;
	public void SetState( _Ball.eState state ) {
		if(state == _Ball.eState.throwEnd ) {
			IsThrowEnd = true;
		}
		if(callbackState != null) {
			callbackState( null, state );
		}
	}

	float time;

	#region Play Ball

	public float replayTime = 1.5f;
	void Update() {

		if(!IsThrowEnd)
			return;

		if(specialFsm && specialFsm.gameObject.activeSelf)
			return;

		time += Time.deltaTime;
		// With replayTime 1.5 at 60 frames per second, the next run starts about 90 frames after
		// throwEnd.
		if(time>= replayTime) {
			Stop();
			if(!isSmoothDisable) {
				Play();
			}
			isSmoothDisable = false;
		}
	}

	void OnDisable() {
		callbackState = null;
		_BallThrow.curBall = null;
	}

	void UpdateThrow() {
		// A ball at z 0 or below ends the throw: it is hidden, and throwEnd starts the replay
		// timer.
		if(ballThrow.ballCoor.position.z <= 0) {
			ballThrow.IsAnimation = false;
			ballThrow.RestorePivot();
			ballThrow.IsThrowActive = false;
			ballThrow.ballCoor.GetComponent<Renderer>().enabled = false;
			SetState(_Ball.eState.throwEnd);
		}
	}
	#endregion
}
