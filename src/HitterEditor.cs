/*
 * Runs a batting test loop that pitches ball after ball. Start activates the hitter, the pitcher,
 * the strike zone and the touch zone. Update clamps the tuning values, accepts mouse input only in
 * one screen region, and routes press and release to Hitter.Begin and End. MakeBall keeps pitching
 * while pitching is switched on. Three flags make a new pitch wait until the last ball has ended
 * and the pitcher's end motion has fired. OnGUI offers a weight slider and one start/stop button
 * per pitching skill.
 */
using DM;
using UnityEngine;

public class HitterEditor : MonoBehaviour
{
	[HideInInspector]
	public string ballSkill = "fourseam";
	public float ballSkillWeight = 1f;
	public float ballSpeedKM = 80f;

	public float battingSpeed = 1.0f;

	Transform controlZone;

	bool IsPitching = false;
	bool IsHitLand = true;
	bool IsEndMotion = true;

	float skillWeight = 1f;

	#region Callback

	void Start()
	{
		Hitter.instance.gameObject.SetActive(true);
		Pitcher.instance.gameObject.SetActive(true);
		StrikeZone.instance.gameObject.SetActive(true);

		Pitcher.instance.Ready(true);

		controlZone = DMTransform.SerachChild(GameObject.Find("/Control").transform, "TouchZone");
		controlZone.gameObject.SetActive(true);
	}

	void Update()
	{
		ballSkillWeight = Mathf.Clamp(ballSkillWeight, 0f, 1f);
		battingSpeed = Mathf.Clamp(battingSpeed, 0.5f, 5f);

		Vector3 mousePos = Input.mousePosition;
		// Input counts only in the lower-right quarter of the screen. At 1920x1080 that means x
		// above 960 and below 1920, and y below 540.
		if(mousePos.x <= Screen.width >> 1 || mousePos.x >= Screen.width || mousePos.y >= Screen.height >> 1 || mousePos.y >= Screen.height)
			return;

		// This is reassigned on every frame the pointer is in that region, so a swing always uses
		// the current battingSpeed.
		TouchArea.instance.actCallback = ()=>
		{
			TouchArea.instance.Swing(battingSpeed);
			GameObject.Find("/Hitter").GetComponentInChildren<CharacterImpact>().WaitImpact(null, false, 1f, false);
		};

		// Points TouchArea.instance back at the control zone's TouchArea whenever another
		// TouchArea holds it.
		if(TouchArea.instance != controlZone.GetComponentInChildren<TouchArea>())
		{
			controlZone.gameObject.SetActive(true);
			controlZone.GetComponentInChildren<TouchArea>().SetInstance();
		}

		bool Begin = false;
		Begin = Input.GetMouseButtonDown(0);
		if(Begin)
		{
			Hitter.instance.Begin();
		}

		bool End = false;
		End = Input.GetMouseButtonUp(0);
		if(End)
		{
			Hitter.instance.End();
		}
	}

	/// <summary>
	/// MakeBall subscribes this to each ball. Both cases mark the ball as done and retry the next
	/// pitch. throwEnd also destroys the ball, while hit leaves it in play.
	/// </summary>
	void UpdateBall(_Ball ball, _Ball.eState ballState)
	{
		switch(ballState)
		{
			case _Ball.eState.throwEnd:
			{
				IsHitLand = true;
				UnityEngine.Object.DestroyObject(ball.gameObject);
				MakeBall();
			}
			break;
			case _Ball.eState.hit:
			{
				IsHitLand = true;
				MakeBall();
			}
			break;
		}
	}

	#endregion

	void MakeBall()
	{
		// A pitch starts only when the last ball is done, the end motion has fired and pitching is
		// on. Both callbacks call MakeBall, so whichever arrives last launches the next pitch.
		// With the initial flags, the first pitch waits for a GUI button.
		if(false == IsHitLand || false == IsEndMotion || false == IsPitching)
			return;

		IsHitLand = false;
		IsEndMotion = false;

		_BallData.instance.DestroyAllBalls();
		controlZone.gameObject.SetActive(true);

		ballSkillWeight = Mathf.Clamp(ballSkillWeight, 0f, 1f);

		Pitcher.instance.Ready(true);
		// Throws only once the pitcher's ready animation is reached. The handler then subscribes
		// UpdateBall and aims the bat at the new throw.
		Pitcher.instance.WaitToAnim(Pitcher.instance.readyHash, ()=>
			{
				Pitching pitching = Pitcher.instance.GetComponentInChildren<Pitching>();
				pitching.ThrowBall(ballSkill, (Pitcher.eState eSTATE, _Ball _BALL) => 
					{
						switch(eSTATE)
						{
							case Pitcher.eState.BallThrow:
							{
								_BALL.callbackState += UpdateBall;

								_BALL.Throw(_BallData.instance.GetSkill(ballSkill), ballSkillWeight, ballSpeedKM);
								_BALL.ballThrow.Throw(_BALL.transform, pitching.ballEquip, 1f);

								TouchArea.instance.BatToTarget(_BALL.ballThrow, 0f);
							}
							break;
							case Pitcher.eState.EndMotion:
							{
								IsEndMotion = true;
								MakeBall();
							}
							break;
						}
					});
			});		
	}

	void OnGUI()
	{
		if(!PlayEditor.instance.IsShowGUI)
			return;

		// 이미 사용중인 경우 처리하지 않음
		GameObject throwBall = GameObject.Find("/Ball/BallThrow");
		// The panel is hidden while an object exists at /Ball/BallThrow.
		if(throwBall)
			return;

		// The panel fills the right 30% of the screen from y 40, with each row 5% of the screen
		// height. The slider leaves 50 pixels for the value box.
		Vector2 v = new Vector2(Screen.width - Screen.width * 0.3f, 40);
		float height = Screen.height * 0.05f;
		float width = Screen.width - v.x;
		float button = 50;

		float _skillWeight = skillWeight;
		skillWeight = GUI.HorizontalSlider(new Rect(v.x, v.y, width - button, height), skillWeight, 0f, 1f);
		if(skillWeight != _skillWeight)
			UpdateSkillProp();
		GUI.TextField(new Rect(v.x + width - button + 5f, v.y - height * 0.25f, button - 5f, height), skillWeight.ToString());
		v.y += height;

		_BallData target = _BallData.instance;
		foreach(_BallData.PitchingSkill skill in target.pitchingSkills)
		{
			// Clicking a different skill selects it and starts pitching. Clicking the current
			// skill toggles pitching, and a ball is made only when pitching turns on.
			if(GUI.Button(new Rect(v.x, v.y, width, height), string.Format(IsPitching && ballSkill == skill.key ? "Stop" : "Pitching {0}", skill.key)))
			{
				bool IsMakeBall = false;

				if(ballSkill != skill.key)
				{
					ballSkill = skill.key;

					IsPitching = true;
					IsMakeBall = true;
				}
				else
				{
					IsPitching = !IsPitching;
					if(IsPitching)
						IsMakeBall = true;
				}

				if(IsMakeBall)
				{
					UpdateSkillProp();
					MakeBall();
				}
			}
			v.y += height;
		}
	}

	void UpdateSkillProp()
	{
		_BallData target = _BallData.instance;
		_BallData.PitchingSkill skill = target.GetSkill(ballSkill);
		// Maps the slider value through the selected skill to the weight and the km/h speed that
		// the next throw uses.
		ballSkillWeight = skill.GetWeight(skillWeight);
		ballSpeedKM = skill.GetSpeed(skillWeight);
	}
}
