using UnityEngine;

/// <summary>
/// 공이 날아올 때 따라다니는 방망이
/// </summary>
public class FallowBat : MonoBehaviour 
{
	/// <summary>
	/// Last enabled instance wins; Hitter.Begin enables it through this static.
	/// </summary>
	public static FallowBat instance;

	// 시작 데이터 값
	Vector3 startCoor;
	Quaternion startAngle;

	// 활성화/비활성화에 특수 효과가 있다면 저장
	UITweener twEvent;

	// 방망이가 공을 따라가기 시작해서 타격 지점까지의 거리
	[HideInInspector]
	public float ballImpactDistance;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		Vector3 pos;
		Quaternion rot;
		// Start pose is the bat pose for the neutral touch point; LateUpdate blends from here
		// toward the live bat.
		TouchArea.instance.GetCoorAndAngle(Vector2.zero, out pos, out rot);

		// A pending SetDisable from the previous pitch must not switch this run off.
		CancelInvoke("Disable");

		transform.position = startCoor = pos;
		transform.rotation = startAngle = rot;

		Transform batCollTM = TouchArea.instance.batColl.transform;
		Vector3 batCollScale = Vector3.one;
		var allRenderer = GetComponentsInChildren<Renderer>();
		foreach(var render in allRenderer)
		{
			render.enabled = true;

			// The child renderer named like the batting collider takes its scale, so the guide
			// matches the hit volume.
			if(render.name == batCollTM.name)
			{
				render.transform.localScale = batCollScale = batCollTM.localScale;
			}
		}

		float duration = 0;
		var allEvent = GetComponentsInChildren<UITweener>();
		// The longest tween is chosen once and cached; its finish is what hides renderers in
		// OnDisable.
		if(null == twEvent)
		{
			foreach(var ev in allEvent)
			{
				if(ev.duration <= duration)
					continue;

				twEvent = ev;
				duration = ev.duration;
			}
		}

		if(twEvent != null)
		{
			// Drops the hide-on-finish handler left by OnDisable, otherwise the reverse run's
			// callback could hide the bat mid-play.
			twEvent.onFinished.Clear();
		}

		foreach(var ev in allEvent)
		{
			ev.ResetToBeginning();
			ev.tweenFactor = 0;
			ev.PlayForward();

			// The scale tween for the collider child must end at the collider's current scale, not
			// its authored value.
			if(ev.GetType() == typeof(TweenScale) && ev.name == batCollTM.name)
			{
				var tween = ev as TweenScale;
				tween.to = batCollScale;
			}
		}

		// Forced re-init; if no ball is in flight yet, LateUpdate keeps retrying.
		isInit = false;
		Init();
	}

	bool isInit = false;
	bool Init()
	{
		if(_BallThrow.curBall == null)
			return false;

		isInit = true;

		float battingImpactTime = Batting.instance.GetBattingImpactTime(PlayerData.hitter.GetStat(PlayerData.eStat.impact, "speed"));
		// Distance the ball travels until the swing must start: from the start Z to the plate
		// (z 0) less the distance covered during the swing time. E.g. start 18, 20 per second,
		// 0.3 s gives 12.
		ballImpactDistance = _BallThrow.curBall.startCoor - (_BallThrow.curBall.secondToMove * battingImpactTime);
		return true;
	}

	void OnDisable()
	{
		CancelInvoke("Disable");

		// 역재생
		foreach(var ev in GetComponentsInChildren<UITweener>())
		{
			ev.ResetToBeginning();
			ev.tweenFactor = 1;
			ev.PlayReverse();
		}

		// Without a tween nothing would later hide renderers, so hide them now.
		if (twEvent == null)
		{
			foreach (var render in GetComponentsInChildren<Renderer>())
			{
				render.enabled = false;
			}
		}
		else
		{
			twEvent.onFinished.Clear();
			EventDelegate onFinishedEvent = new EventDelegate(()=>
				{
					foreach (var render in GetComponentsInChildren<Renderer>())
						render.enabled = false;
				});
			// Hide only after the reverse tween finishes so the fade-out stays visible.
			EventDelegate.Add(twEvent.onFinished, onFinishedEvent, true);
		}

		// Zero makes LateUpdate stop moving the bat until Init runs again.
		ballImpactDistance = 0;
	}

	// 특수 효과 때문에 정상적인 비활성화 방법이 필요하다면, 해당 함수를 호출하여 특정 타이밍에 자신을 비활성화 합니다.
	public void SetDisable(float fDelayTime)
	{
		Invoke("Disable", fDelayTime);
	}

	void Disable()
	{
		enabled = false;
	}

	void LateUpdate()
	{
		// 정상적으로 가져올 수 없는 상황이라면 처리하지 않음.
		if(false == isInit && false == Init())
			return;

		Transform batTM = TouchArea.instance.batTM;
		_BallThrow curBall = _BallThrow.curBall;
		if(batTM == null || curBall == null || ballImpactDistance == 0 || false == curBall.IsAnimation)
			return;

		// Travelled distance over ballImpactDistance, clamped 0 to 1: start 18, ball at 15,
		// distance 12 gives 0.25.
		float ratio = Mathf.Clamp((curBall.startCoor - curBall.ballCoor.position.z) / ballImpactDistance, 0, 1f);
		transform.position = Vector3.Lerp(startCoor, batTM.position, ratio);
		transform.rotation = Quaternion.Slerp(startAngle, batTM.rotation, ratio);
	}
}
