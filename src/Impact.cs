/*
 * Passes swing outcomes to the PlayMaker impact effects. ImpactBall and ImpactWhiff write the call
 * variables, and SendEvent then fills the judgment, bat, ball and strike-or-ball variables and
 * fires the batting event. batCapsule comes from the hitter's character at Start.
 * StopPlayerAndBall can delay one physics step and then ease the time scale back to normal around
 * an impact.
 */
using System.Collections;
using DM;
using HutongGames.PlayMaker;
using UnityEngine;

public class Impact : MonoBehaviour
{
	public static Impact instance;

	[HideInInspector]
	public CapsuleCollider batCapsule;

	[HideInInspector]
	public _Ball ball;
	
	[HideInInspector]
	public float impactTime;

	/// <summary>
	/// 타격이 되지 않은 경우, 처리 결과를 보내는 시간을 임의의 값으로 지연 시킵니다.
	/// </summary>
	public float sendDelayNotSwing = 0.5f;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		InitCharacter(Hitter.instance.character);
	}

	public void InitCharacter(Character chaObj)
	{
		batCapsule = chaObj.batCollider;
	}

	public void ImpactBall(Vector3 ballPos, Vector3 hitPoint, Vector3 hitNormal, float ratioY, _Ball _ball)
	{
		// The call variables go to the first PlayMakerFSM on the object, while SendEvent fires on
		// the one named EffectImpact.
		FsmVariables vars = GetComponent<PlayMakerFSM>().FsmVariables;
		vars.FindFsmVector3("callHitBallPosition").Value = ballPos;
		vars.FindFsmVector3("callHitCollPosition").Value = hitPoint;
		vars.FindFsmVector3("callHitCollNormal").Value = hitNormal;
		vars.FindFsmFloat("callHitTiming").Value = ratioY;
		vars.FindFsmString("callSpecialSkill").Value = Hitter.instance.GetSkillName();

		// The ball is kept in the public field and marked as hit after the event. It must be
		// non-null here.
		ball = _ball;
		SendEvent("hit", ball.gameObject);
		ball.SetState(_Ball.eState.hit);
	}

	public void ImpactWhiff(Vector3 ballPos, float ratioY)
	{
		FsmVariables vars = GetComponent<PlayMakerFSM>().FsmVariables;
		vars.FindFsmVector3("callHitBallPosition").Value = ballPos;
		vars.FindFsmFloat("callHitTiming").Value = ratioY;
		vars.FindFsmString("callSpecialSkill").Value = Hitter.instance.GetSkillName();

		// No ball is passed, so the FSM's ballObject keeps whatever value it held before.
		SendEvent("whiff", null);
	}

	public void SendEvent(string judgment, GameObject ballTm)
	{
		PlayMakerFSM[] fsmEvents = GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM fsm in fsmEvents)
		{
			// Only the first FSM named EffectImpact is filled and fired.
			if (fsm.FsmName != "EffectImpact")
				continue;

			FsmVariables vars = fsm.FsmVariables;
			vars.GetFsmString("judgment").Value = judgment;
			vars.GetFsmGameObject("batObject").Value = batCapsule.gameObject;
			if(ballTm)
				vars.GetFsmGameObject("ballObject").Value = ballTm;
			// Strike or ball is read from the strike zone at the moment the event is sent.
			vars.GetFsmString("callString_ball_strike").Value = StrikeZone.instance.IsTargetStrike() ? "strike" : "ball";

			fsm.SendEvent("GAME / 배팅");
			break;
		}
	}

	public void SendExample()
	{
		PlayMakerFSM[] fsmEvents = GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM fsm in fsmEvents)
		{
			if (fsm.FsmName != "EffectImpact")
				continue;

			fsm.SendEvent("GAME / EXAMPLE");
			break;
		}
	}

	/// <summary>
	/// impact 순간에 대기시간
	/// </summary>
	IEnumerator StopPlayerAndBall(float dummyTime, float fMaxTime, float fStart)
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		float timeScale = Time.timeScale;

		// dummyTime 만큼 먼저 지연시킨 후 속도 조절
		if (dummyTime > fixedDeltaTime)
			dummyTime -= fixedDeltaTime;
		// If dummyTime is longer than one step, it is shortened by one step and then used as a
		// single longer physics step. For example, 0.1 with 0.02 steps gives one step of 0.08.
		if(dummyTime > 0)
		{
			Time.fixedDeltaTime = dummyTime;
			yield return new WaitForFixedUpdate();
		}

		Time.timeScale = fStart;

		Time.fixedDeltaTime = fixedDeltaTime;
		float time = 0.0f;
		while (time < fMaxTime)
		{
			// Ramps the time scale linearly, in real time, from fStart back to the saved value.
			// For example, with fStart 0.1, a saved scale of 1 and fMaxTime 0.5, the scale is 0.55
			// after 0.25 s.
			Time.timeScale = Mathf.Lerp(fStart, timeScale, time / fMaxTime);
			yield return null;
			time += Time.unscaledDeltaTime;
		}

		// frame이 종료될때까지 대기
		yield return new WaitForEndOfFrame();
		// Restores the exact saved scale, because the loop ends before the ramp reaches it.
		Time.timeScale = timeScale;
	}
}
