/*
 * Times a pitch against the pitcher's animation. ThrowBall registers a handler, shows the ball
 * pivot, fills the Pitching FSM variables and fires its event, creates the ball and readies the
 * catcher. Once the pitcher leaves the idle and ready animations, it reports Windup and enables
 * FixedUpdate. FixedUpdate reports BallThrow when the clip passes throwTime and then starts
 * EndCheck. EndCheck reports EndMotion when idle returns.
 */
using System.Collections;
using DM;
using UnityEngine;

public class Pitching : MonoBehaviour
{
	public static Pitching instance;

	[HideInInspector]
	public Transform ballEquip;

	Animator anim;
	
	public delegate void CallbackPitching(Pitcher.eState state, _Ball ball);
	[HideInInspector]
	public CallbackPitching callback;
	
	[HideInInspector]
	public _Ball ball;

	[HideInInspector]
	public float throwTime = 1.06f;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		InitCharacter(Pitcher.instance.character);
		enabled = false;
	}

	public void InitCharacter(Character character)
	{
		anim = character.GetComponentInChildren<Animator>();
	}

	public void ThrowBall(string skillName, CallbackPitching _callback)
	{
		// Handlers add up across calls and are cleared only after EndMotion, so every handler
		// added before then also receives the later events.
		callback += _callback;
		ballEquip = GetComponentInChildren<Character>().GetPivot(Character.eEquip.ball);
		ballEquip.gameObject.SetActive(true);
		
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "Pitching");	
		fsm.FsmVariables.FindFsmVector3("callBallTarget").Value = StrikeZone.instance.targetObj.position;
		if (Tables.instance.GetSkill(skillName, Tables.eSkillType.pitchingSpecial) != null)
        {
            fsm.FsmVariables.FindFsmString("callSpecialSkill").Value = skillName;
        }
        else
        {
            fsm.FsmVariables.FindFsmString("callSpecialSkill").Value = string.Empty;
        }
		fsm.SendEvent("GAME / PITCHING");
		
		ball = _BallData.instance.MakeBall();
		if (Catching.instance)
		{
			Catching.instance.Ready();
		}

		// Enabling here starts the throw-time check in FixedUpdate.
		Pitcher.instance.WaitToNotAnim(new int[]{Pitcher.instance.idleHash,Pitcher.instance.readyHash}, ()=>
			{
				enabled = true;
				callback(Pitcher.eState.Windup, ball);
				Pitcher.instance.Ready(false);
			});
	}
	
	void FixedUpdate()
	{
		if(enabled == false)
			return;
		
		AnimatorClipInfo[] ClipInfo = anim.GetCurrentAnimatorClipInfo(0);
		AnimatorStateInfo StateInfo = anim.GetCurrentAnimatorStateInfo(0);
		// Gives the seconds into the clip's current loop. For example, normalizedTime 2.4 on a 2 s
		// clip gives 0.8, which is below the 1.06 default, so it keeps waiting.
		float nowTime = StateInfo.normalizedTime % 1 * ClipInfo[0].clip.length;
		if(false == (nowTime >= throwTime))
			return;
		
		enabled = false;
		callback(Pitcher.eState.BallThrow, ball);
		StartCoroutine("EndCheck");
	}
	
	public void SetThrowTime(float time)
	{
		throwTime = time;
	}
	
	IEnumerator EndCheck()
	{
		while(true)
		{
			yield return null;
			
			// Polls every frame until the pitcher is back in idle, then reports EndMotion with no
			// ball and drops every handler.
			if(anim.GetCurrentAnimatorStateInfo(0).nameHash == Pitcher.instance.idleHash)
				break;
		}
		
		callback(Pitcher.eState.EndMotion, null);
		callback = null;
	}
}
