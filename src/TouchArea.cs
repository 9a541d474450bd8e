/*
 * Turns a pointer drag into normalized offsets that place a bat icon or a ball icon over the
 * batting zone. Begin anchors the area at the current pointer, works out its size in pixels,
 * enables the component and stores a per-frame callback. Update then recomputes areaAlpha and
 * jogAlpha from the pointer's offset and calls that callback, and End disables the component and
 * fires actCallback. UpdateBattingIcon and UpdatePitcingIcon turn areaAlpha into icon poses, and
 * Swing, PitchingTarget and SetTimingValue hand the result to batting, the strike zone and the
 * pitching state machine. Start has to run before the mapping methods, since it fills the zone
 * sizes and bat angles they read.
 */
using UnityEngine;
using static DMDelagate;


public class TouchArea:MonoBehaviour
{
	public static TouchArea			instance;

	[HideInInspector] 
	public Transform				batTM;
	
	[HideInInspector] 
	public Transform				ballTM;

	[HideInInspector] 
	public CapsuleCollider			batColl;
	
	public Vector3 					touchArea;

	Vector3							battingSize	;
	Vector3							battingCenter;
	/// <summary>
	/// Z rotations of the bat's four pose angles, normalized by Start into (-180, 180] so the
	/// interpolation below does not jump across 360.
	/// </summary>
	float[]							 battingAngles;

	Vector3 						pitchingSize;
	Vector3 						pitchingCenter;
	/// <summary>
	/// Screen position of the pointer when Begin ran; every later offset is measured from it.
	/// </summary>
	Vector3 						areaCenter;
	/// <summary>
	/// Half extent of the drag area in pixels; all alphas are divided by it, so it must be non-zero
	/// once Update runs.
	/// </summary>
	Vector2 						areaSize;
	Vector2 						limitSize;
	Batting							batting;

	[HideInInspector]
	public bool						IsBegin = true;
	[HideInInspector] 
	public Vector2 					areaAlpha = Vector2.zero;	
	[HideInInspector]
	public Vector2	  				jogAlpha = Vector2.zero;

	public Callback					actCallback;	
	/// <summary>
	/// World-space margin that Begin converts to pixels and takes off areaSize; ShowBatIcon sets it
	/// back to zero.
	/// </summary>
	float							fLimitRadius = 0;


	public TweenScale				ballGaugeTW;
	public Transform				ballPivot;

	void Awake()
	{
		instance = this;
		batTM	 = transform.FindChild("Bat");
		batColl  = batTM.GetComponentInChildren<CapsuleCollider>();

		ballTM	 = transform.FindChild("Ball");
	}
	public void SetAreaSize(Vector2 areaSize)
	{
		this.areaSize = areaSize;
	}
	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(transform.position, touchArea);
	}	

	public void SetInstance()
	{
		gameObject.SetActive(true);
		instance = this;
	}
	void Start()
	{
		// Keeps Update from polling the pointer until Begin enables the component.
		this.enabled = false; // Care of disable subClass enabled

		Athlete	athlete = Hitter.instance;
		if (athlete == null) return;

		batting = athlete.GetComponent<Batting>();

		// calc batting size;
		batting.GetBattingSize(out battingCenter, out battingSize);
		battingAngles = new float[4];
		// Counts i from 0 to 3, because the pre-increment runs before each test.
		for (int i = -1; ++i < 4;)
		{
			battingAngles[i] = batting.angles[i].eulerAngles.z;
			if (battingAngles[i] >= 180.0f)
				battingAngles[i] -= 360.0f;
		}

		// calc pitcing zone size;
		BoxCollider pitchingZoneColl = transform.parent.FindChild("PitchingZone").GetComponent<BoxCollider>();
		pitchingCenter = pitchingZoneColl.bounds.center;
		pitchingSize = pitchingZoneColl.size * 0.5f;
		pitchingZoneColl.gameObject.SetActive(false);

		// Only the pitching zone's half size is kept; the ball icon is centred on the batting zone
		// instead.
		pitchingCenter = battingCenter;

		// hitter shape
		CaclBatScale(athlete.character.batCollider);
	}

	public void ShowBatIcon(bool IsShow)
	{
		if (!batTM)
			return;
		
		areaAlpha = Vector2.zero;
		jogAlpha = Vector2.zero;
		Renderer[] renderers = batTM.GetComponentsInChildren<Renderer>();
		foreach (Renderer render in renderers)
		{
			render.enabled = IsShow;
		}

		fLimitRadius = 0;
	}

	public void ShowBallIcon(bool IsShow)
	{
		if (!ballTM)
			return;

		areaAlpha = Vector2.zero;
		jogAlpha = Vector2.zero;

		Renderer[] renderers = ballTM.GetComponentsInChildren<Renderer>();
		foreach (Renderer render in renderers)
		{
			render.enabled = IsShow;
		}

		if (IsShow)
		{
			ballGaugeTW.ResetToBeginning();
			ballGaugeTW.PlayForward();
		}
	}

	public void SetTimingValue()
	{
		SetTimingValue(ballGaugeTW.transform.localScale.x);
	}

	/// <summary>
	/// Stops the gauge at the given scale, hides the ball icon and writes both the gauge and the
	/// perfect-mark scale into the pitcher's "Pitching" state machine.
	/// </summary>
	public void SetTimingValue(float timing)
	{
		ballGaugeTW.enabled = false;
		ShowBallIcon(false);

		PlayMakerFSM bowlingFSM = PlayMakerFSM.FindFsmOnGameObject(Pitcher.instance.gameObject, "Pitching");
		bowlingFSM.FsmVariables.FindFsmFloat("setTimingGauge").Value = timing;
		bowlingFSM.FsmVariables.FindFsmFloat("setTimingPerfect").Value = ballPivot.localScale.x;

	}

	public float GetPitchingRadius()
	{
		// Returns zero while the gauge is no larger than the pivot mark, and half the gauge scale
		// otherwise.
		return ballGaugeTW.transform.localScale.x <= ballPivot.localScale.x ? 0.0f :
							ballGaugeTW.transform.localScale.x * 0.5f;
	}

	public void  CaclBatScale(CapsuleCollider src)
	{
		// Keeps the source capsule's height-to-radius ratio; for example, a source with radius 0.1
		// and height 1 gives ratio 10, so a bat radius of 0.05 gets height 0.5 and a uniform scale
		// of 0.2.
		Vector3 scale = Vector3.one * (src.radius * 2.0f);
		batColl.height = batColl.radius * (src.height / src.radius);		
		batColl.transform.localScale = scale;
	}

	protected virtual void Update()
	{
		UpdateAreaAlpha(Input.mousePosition);
		
		if (updateCallback != null)
			updateCallback();
	}

	public void UpdateAreaAlpha(Vector3 mousePos)
	{
		// areaAlpha is limited by limitSize but still divided by areaSize, so a non-zero
		// fLimitRadius keeps it short of the area's edge, while jogAlpha can reach the full edge.
		Vector3 		radiusPos = (Vector3)DMPhysics.LimitRect(mousePos - areaCenter, limitSize);
		jogAlpha 	= DMPhysics.LimitRect(mousePos - areaCenter, areaSize);
		jogAlpha.x /= areaSize.x;
		jogAlpha.y /= areaSize.y;

		areaAlpha.x = radiusPos.x / areaSize.x;
		areaAlpha.y = radiusPos.y / areaSize.y;
	}

	// Special Api : 정해진 좌표로 이동
	//BallThrow target position base
	//randomRadius 	   : 타겟에 목표공이 도착지점에서 벗어나는 최대 거리

	public void BatToTarget(_BallThrow ball, float randomRadius)
	{
		if(randomRadius < 0) randomRadius = 0;
		Vector3 ballTarget = ball.targetPosition; //ball target position
		
		Vector3 center, size;	
		Hitter.instance.GetComponent<Batting>().GetBattingSize(out center, out size);

			// The strike zone's position replaces the center that GetBattingSize returned; only
			// size from that call is used.
			center = StrikeZone.instance.transform.position;

		Vector2 randomPos = DMPhysics.RandomVector2(randomRadius);

			center.x += randomPos.x;
			center.y += randomPos.y;

		areaAlpha =	DMPhysics.LimitRect(ballTarget - center, size);
		areaAlpha.x /= size.x;
		areaAlpha.y /= size.y;

		UpdateBattingIcon();
	}

	public void GetCoorAndAngle(Vector2 ratio, out Vector3 coor, out Quaternion angle)
	{
		coor.x = battingCenter.x + battingSize.x * ratio.x;
		coor.y = battingCenter.y + battingSize.y * ratio.y;
		coor.z = battingCenter.z - 0.02f;

		// Maps a ratio from -1..1 onto 0..1, then blends the four corner angles: angles 0 and 1
		// give the top edge and angles 3 and 2 the bottom edge, both along x, and y blends between
		// those edges. A ratio of (0, 0) gives the mean of all four, and (1, 1) gives angles[1]
		// alone.
		float xDegree = (1.0f + ratio.x) * 0.5f;
		float yDegree = (1.0f + ratio.y) * 0.5f;
		float upAngle = battingAngles[0] + (battingAngles[1] - battingAngles[0]) * xDegree;
		float dpAngle = battingAngles[3] + (battingAngles[2] - battingAngles[3]) * xDegree;
		angle = Quaternion.Euler(0, 0, - (dpAngle + (upAngle - dpAngle) * yDegree));
	}

	public void UpdateBattingIcon()
	{
		Vector3 pos;
		pos.x = battingCenter.x + battingSize.x * areaAlpha.x;
		pos.y = battingCenter.y + battingSize.y * areaAlpha.y;
		pos.z = battingCenter.z - 0.02f;
		batTM.position = pos;

		float xDegree = (1.0f + areaAlpha.x) * 0.5f;
		float yDegree = (1.0f + areaAlpha.y) * 0.5f;
		float upAngle = battingAngles[0] + (battingAngles[1] - battingAngles[0]) * xDegree;
		float dpAngle = battingAngles[3] + (battingAngles[2] - battingAngles[3]) * xDegree;
		float angle = dpAngle + (upAngle - dpAngle) * yDegree;
		batTM.eulerAngles = new Vector3(0, 0, - angle);
	}

	public void UpdatePitcingIcon()
	{
		Vector3 pos;
		// The x offset is mirrored for the ball icon, and it sits 0.05 behind the zone where the
		// bat sits 0.02 in front.
		pos.x = pitchingCenter.x + pitchingSize.x * - areaAlpha.x;
		pos.y = pitchingCenter.y + pitchingSize.y * areaAlpha.y;
		pos.z = pitchingCenter.z + .05f;
		ballTM.position = pos;
	}

	Callback updateCallback;
	
	
	public virtual void Begin(Callback _updateCallback)
	{
		
		if (!batTM.gameObject.activeSelf && !ballTM.gameObject.activeSelf)
		{
			Debug.LogError("Touch icon invisible!!");
			return;
		}

		Vector3 mousePos = Input.mousePosition;
		DMRenderTarget render = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<DMRenderTarget>();
		Camera cam = render.GetComponent<Camera>();
		// Depth of the touch area along the camera's view, so the pointer unprojects onto the same
		// plane.
		float dist = Vector3.Dot(transform.position - render.transform.position, render.transform.forward);
		Vector3 pos = cam.ScreenToWorldPoint((new Vector3(mousePos.x, mousePos.y, dist)));
		pos.z = transform.position.z;
		transform.position = pos;

		Vector3 half = touchArea * 0.5f;
		if (areaSize.x == 0 && areaSize.y == 0)
		{
			// Measures, in pixels, how far half of touchArea reaches from the pointer; this only
			// happens when no size was set with SetAreaSize.
			Vector3 screenPos = cam.WorldToScreenPoint(pos + half);
			areaSize.x = Mathf.Abs(Mathf.Floor(screenPos.x - mousePos.x));
			areaSize.y = Mathf.Abs(Mathf.Floor(screenPos.y - mousePos.y));

		}		
		limitSize = areaSize;
		// Converts the world margin to pixels at the ratio areaSize.x / half.x; with 200 px over
		// 0.5 units, a margin of 0.1 takes 40 px off.
		limitSize.x -= fLimitRadius * (areaSize.x / half.x);
		limitSize.y -= fLimitRadius * (areaSize.y / half.y);
		areaCenter = mousePos;
		this.enabled = true;
		updateCallback = _updateCallback;
		UpdateAreaAlpha(mousePos);
		
		if (updateCallback != null)
			updateCallback();
		
		IsBegin = true;
	}
	
	
	public virtual void End()
	{
		// IsBegin starts as true, so the first End runs even if Begin was never called; after
		// that, each Begin allows one End.
		if (!IsBegin) 
			return;
		
		IsBegin = false;
		
		this.enabled = false;
		
		if (actCallback != null)
			actCallback();
	}
	
	public void Swing(float battingSpeed)
	{
		// batting is set only by Start when a hitter exists.
		batting.Swing(areaAlpha, battingSpeed, batTM.GetComponentInChildren<CapsuleCollider>(), null);
	}

	public void PitchingTarget()
	{
		StrikeZone.instance.targetObj.position = ballTM.position;
	}
}
