/*
 * Holds the batter's swing outcome and plays it back once the pitched ball is close enough.
 * Hitting stores an outcome and a Swing, points Act at ActSwing and enables the component.
 * FixedUpdate then passes the first thrown ball it finds to Act on each physics step. ActSwing
 * waits for the ball to cross swingPos on z, starts the bat swing, schedules EndEffect, reports a
 * hit or a whiff to Impact, and disables itself. Begin reads the league flag to choose between
 * touch-driven batting and the following bat. The remaining methods drive special-skill FSMs and
 * test a fly ball built from JSON.
 */
using System;
using System.Security.Policy;
using DM;
using DMSimpleJSON;
using UnityEngine;

public class Hitter : Athlete
{
	public int battingHash = 0;

	public static Hitter instance;

	[HideInInspector]
	eState state = eState.Empty;

	Swing swing;

	delegate void ActDelegate(_Ball ball);
	/// <summary>
	/// Hitting assigns ActSwing here before it enables the component, so FixedUpdate has a target
	/// while it runs.
	/// </summary>
	ActDelegate Act;

	public delegate void CallbackHitterState(Hitter.eState state, System.Object val);

	/// <summary>
	/// Holds one swing's parameters. Read and Write use the same JSON keys, with hitBallPos stored
	/// under "ballPos", so a node written by Write reads back into the same field values.
	/// </summary>
	public class Swing
	{
		public Vector2	battingAlpha;
		public float	battingSpeed;
		public Vector3	hitBallPos;
		public Vector3	hitPoint;
		public Vector3	hitNormal;
		public float	swingPos;
		public float	ratioY;

		/// <summary>
		/// This constructor leaves hitPoint and hitNormal at zero and swingPos at 0. With swingPos
		/// at 0, ActSwing waits until the ball reaches z 0 or less before it swings.
		/// </summary>
		public Swing(Vector2 _battingAlpha, float _battingSpeed, Vector3 _ballPos, float _ratioY)
		{
			hitBallPos = _ballPos;
			battingAlpha = _battingAlpha;
			battingSpeed = _battingSpeed;
			ratioY = _ratioY;
		}

		public Swing(Vector2 _battingAlpha, float _battingSpeed, Vector3 _hitBallPos, Vector3 hitPoint, Vector3 _hitNormal, float _swingPos, float _ratioY)
		{
			battingAlpha = _battingAlpha;
			battingSpeed = _battingSpeed;

			hitBallPos = _hitBallPos;

			this.hitPoint = hitPoint;
			hitNormal = _hitNormal;

			swingPos = _swingPos;
			ratioY = _ratioY;
		}

		public Swing(JSONNode json)
		{
			Read(json);
		}

		public Swing() {}

		/// <summary>
		/// Overwrites all seven fields from the node.
		/// </summary>
		public void Read(JSONNode json)
		{
			battingAlpha = DMData.Json2Vector2(json["battingAlpha"].AsArray);
			battingSpeed = json["battingSpeed"].AsFloat;
			hitBallPos = DMData.Json2Vector3(json["ballPos"].AsArray);
			hitPoint = DMData.Json2Vector3(json["hitPoint"].AsArray);
			hitNormal = DMData.Json2Vector3(json["hitNormal"].AsArray);
			swingPos  = json["swingPos"].AsFloat;
			ratioY = json["ratioY"].AsFloat;
		}

		public void Write(JSONNode json)
		{
			json["battingAlpha"] = DMData.Vector2toJson(battingAlpha);
			json["battingSpeed"].AsFloat = battingSpeed;
			json["ballPos"] = DMData.Vector3toJson(hitBallPos);
			json["hitPoint"] = DMData.Vector3toJson(hitPoint);
			json["hitNormal"] = DMData.Vector3toJson(hitNormal);
			json["swingPos"].AsFloat = swingPos;
			json["ratioY"].AsFloat = ratioY;
		}
	}

	void Awake()
	{
		idleHash = Animator.StringToHash("Hitter.BattingIdle");
		battingHash = Animator.StringToHash("Hitter.Batting");
		readyHash = Animator.StringToHash("Hitter.BattingReady");

		instance = this;
		// Starts disabled and inactive. Hitting enables the component for a single swing.
		enabled = false;
		gameObject.SetActive(false);
	}

	public eState GetState()
	{
		return state;
	}

	public enum eState { Empty, Whiff, Hit, NotSwing }
	public void InitState()
	{
		state = eState.Empty;
	}

	/// <summary>
	/// NotSwing only records the state. Any other state enables FixedUpdate, so ActSwing runs on
	/// the next physics step.
	/// </summary>
	public void Hitting(eState _state, Swing _swing)
	{
		state = _state;
		swing = _swing;

		if(_state == eState.NotSwing)
			return;

		enabled = true;
		Act = ActSwing;
	}

	void ActSwing(_Ball ball)
	{
		if(ball)
		{
			// Waits while the ball is still farther out than swingPos on z. A null ball skips the
			// wait and swings at once.
			if(ball.ballTM.position.z > swing.swingPos)
				return;
		}

		Batting bat = instance.GetComponentInChildren<Batting>();
		bat.Swing(swing.battingAlpha, swing.battingSpeed);
		// 처리 순서 보장을 위해, 인자가 필요없는 함수의 경우 Hitter에서 실행시킴
		bat.Invoke("EndEffect", bat.GetBattingImpactTime(swing.battingSpeed));

		// Empty and Whiff both report a miss. Only Hit passes the ball on to Impact, which needs
		// the ball to be non-null. NotSwing has no case, so for it only the bat swing happens.
		switch (state)
		{
			case eState.Empty:
				Impact.instance.ImpactWhiff(swing.hitBallPos, swing.ratioY);
				break;
			case eState.Whiff:
				Impact.instance.ImpactWhiff(swing.hitBallPos, swing.ratioY);
				break;
			case eState.Hit:
				Impact.instance.ImpactBall(swing.hitBallPos, swing.hitPoint, swing.hitNormal, swing.ratioY, ball);
				break;
		}

		// Disabling stops FixedUpdate, so each Hitting call produces one swing.
		enabled = false;
	}

	void FixedUpdate()
	{
		_Ball ball = null;
		_BallData target = _BallData.instance;
		// Takes the first child of _BallData that has a ballThrow set. ball stays null when no
		// child has one.
		foreach(Transform targetTm in target.transform)
		{
			_Ball ballObj = targetTm.GetComponent<_Ball>();
			if(ballObj.ballThrow != null)
			{
				ball = ballObj;
				break;
			}
		}

		Act(ball);
	}

	///////////////////////////////////////////////////////////
	// Override
	///////////////////////////////////////////////////////////
	
	public override void Begin()
	{
		GetComponent<Batting>().ReadyBatting();

		if(Tables.rootJson["league"]["pro"].AsBool) // 프로 리그라면 바로 처리
		{
			TouchArea.instance.ShowBatIcon(true);
			TouchArea.instance.Begin(()=>
				{
					TouchArea.instance.UpdateBattingIcon();
				});
		}
		else // 엔트리 리그라면 방망이가 공을 따라감
		{
			FallowBat.instance.enabled = true;
			TouchArea.instance.IsBegin = true;
		}
	}
	
	public override void End()
	{
		TouchArea.instance.End();
	}

	public override void Ready(bool IsReady)
	{
		// anim Update가 먼저 진행 되는것을 방지하기위해 빈 함수 호출
		if(IsReady)
			SendMessage("EndEffect");
		base.Ready(IsReady);
	}

	///////////////////////////////////////////////////////////

	public float GetImpactTime()
	{
		// Adds one fixed step to Impact's impactTime. For example, 0.3 + 0.02 gives 0.32 s at
		// Unity's default 50 Hz physics rate.
		return Impact.instance.impactTime + Time.fixedDeltaTime;
	}

	public void DisableSpecialSkill()
	{
		// Only the first FSM named after the current skill gets the off event, and only when that
		// FSM is enabled. The skill name is cleared either way.
		string skillName = GetSkillName();
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			if(fsm.FsmName == skillName)
			{
				if(fsm.enabled)
					fsm.SendEvent("GAME / OFF");
				break;
			}
		}

		SetSkillName(string.Empty);
	}

	public void SendHitterSpecialFsm(string skillName)
	{
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			if(fsm.FsmName == skillName)
			{
				// An enabled FSM is told to re-enter its state. A disabled FSM is only enabled,
				// and no event is sent to it.
				if (fsm.enabled)
					fsm.SendEvent("GAME / SET STATE");
				else
					fsm.enabled = true;
				break;
			}
		}
	}

	public void ImpactFlyBall(JSONNode json)
	{
		// json으로 받은 값으로 feild에 조건을 설정하여, 마지막 테스트에서 확인할 수 있게하기
		_BallFly fly = Impact.instance.ball.MakeFly(DMData.Json2Vector3(json["ballPosition"]), DMData.Json2Vector3(json["ballDirection"]), 
			new Vector2(json["impactAngleX"].AsFloat, json["impactAngleY"].AsFloat), json["impactPower"].AsFloat);

		// The node also serves as output: the launch velocity and its direction, in Euler degrees,
		// are written into json["result"].
		Vector3 v3Velocity = fly.ball.GetComponent<Rigidbody>().velocity;
		Vector3 v3Rotation = DMPhysics.normal2angle(v3Velocity.normalized) * Mathf.Rad2Deg;
		json["result"]["velocity"] = DMData.Vector3toJson(v3Velocity);
		json["result"]["velocityAngle"] = DMData.Vector3toJson(v3Rotation);
	}
}
