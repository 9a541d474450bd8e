/*
 * Plays the pitcher role. Awake caches the animator hashes, registers the instance and deactivates
 * the object. Begin enables the component and starts touch input with the pitching icon. End
 * closes touch input and fixes the target. The skill setters copy their values into the throw
 * fields, and GetPitchingSkillInfo reports the skill and the current speed as JSON.
 */
using DMSimpleJSON;
using UnityEngine;

public class Pitcher : Athlete
{
	[HideInInspector]
	public int pitchingHash;

	[HideInInspector]
	public string throwSkillName;

	[HideInInspector]
	public float throwSkillWeight;

	public static Pitcher instance;

	void Awake()
	{
		idleHash = Animator.StringToHash("Pitcher.PitchingIdle");
		pitchingHash = Animator.StringToHash("Pitcher.Pitching");
		readyHash = Animator.StringToHash("Pitcher.Ready");

		instance = this;
		gameObject.SetActive(false);
	}

	///////////////////////////////////////////////////////////
	// Override
	///////////////////////////////////////////////////////////

	public override void Begin()
	{
		enabled = true;

		TouchArea.instance.Begin (()=>
			{
				TouchArea.instance.UpdatePitcingIcon();
			});
	}
	
	public override void End()
	{
		// The enabled flag set in Begin makes End act only once per Begin.
		if(enabled == false)
			return;
		enabled = false;

		TouchArea.instance.End();
		TouchArea.instance.PitchingTarget();
	}

	public override void Ready(bool IsReady)
	{	
		character.GetPivot(Character.eEquip.ball).gameObject.SetActive(true);
		base.Ready(IsReady);
	}
	
	public override void SetSkillName(string skillName)
	{
		base.SetSkillName(skillName);
		// The overrides copy the skill into throwSkillName and throwSkillWeight. The Set helpers
		// below change those two fields without touching the base values.
		throwSkillName = skillName;
	}
	
	public override void SetSkillWeight(float skillWeight)
	{
		base.SetSkillWeight(skillWeight);
		throwSkillWeight = skillWeight;
	}

	public void SetThrowSkillName(string skillName)
	{
		throwSkillName = skillName;
	}
	
	public void SetThrowSkillWeight(float skillWeight)
	{
		throwSkillWeight = skillWeight;
	}

	public enum eState { Windup, BallThrow, EndMotion }

	public void GetPitchingSkillInfo(JSONNode json)
	{
		JSONNode skill = Tables.instance.GetSkill(skillName);
		json["name"] = skill["name"].Value;
		json["icon"] = skill["icon"].Value;

		// Speed is "0" while there is no current ball or the ball has no throw.
		if(_Ball.curBall != null && _Ball.curBall.ballThrow != null)
		{
			json["speed"] = _Ball.curBall.ballThrow.curSpeedKm.ToString();
		}
		else
		{
			json["speed"] = "0";
		}

		json["isSpecial"].AsBool = Tables.instance.GetSkill(skillName, Tables.eSkillType.pitchingSpecial) != null ? true : false;
	}
}
