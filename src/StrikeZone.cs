/*
 * Holds the strike zone's box collider and the ball target transform, and answers the geometry
 * questions about them. Awake loads the strike-mark effect asset and deactivates the object, so
 * Start, which locates the target and creates the mark, runs only once the object is activated.
 * IsTargetStrike tests the target against the collider's x/y extent. EffectStrikeTargetMark shows
 * the mark when the ball passes the target depth. GetRatioFromDistance maps a z coordinate onto
 * the box's depth.
 */
using UnityEngine;

public class StrikeZone : MonoBehaviour {
	public static StrikeZone instance;
	public Transform targetObj = null;
	public string targetEffect;
	GameObject strikeMark;
	DMAssetObject targetEffectObj = null;

	void Awake () {
		instance = this;
		if (strikeMark == null && string.IsNullOrEmpty(targetEffect) == false){
			targetEffectObj = FB2Resources.assetMng.LoadAsset<DMAssetObject>(targetEffect);
		}
        gameObject.SetActive(false);
	}
	void Start () {
        if (targetObj == null || targetObj.gameObject.activeInHierarchy == false)
        {
            // Falls back to a BallTarget child of the root when no target is set or it is
            // inactive.
            targetObj = transform.root.FindChild("BallTarget").transform;
        }
        if (targetEffectObj != null)
        {
            strikeMark = targetEffectObj.Instantiate(new DMInstantiate(Vector3.zero, Quaternion.identity)).gameObject;
        }
		if (strikeMark != null){
			strikeMark.gameObject.SetActive(false);
		}
	}

	public void Show(bool IsShow){
		transform.FindChild("StrikeZone_00").gameObject.SetActive(IsShow);
	}
	public bool IsTargetStrike(){		
        // The test is inclusive and uses half the collider size. For a 0.5 × 0.6 zone the half
        // extents are 0.25 × 0.3, so an offset of (0.2, 0.35) is not a strike.
        Vector3 pos = targetObj.position - transform.position;
        Vector3 siz = strikeZone * 0.5f;
		return (Mathf.Abs(pos.x) <= siz.x && Mathf.Abs(pos.y) <= siz.y);
	}
	public void IsBallCheck(DMSimpleJSON.JSONClass json){
		json["isBall"] = (IsTargetStrike() == false).ToString();
	}

	public void EffectStrikeTargetMark(float oldZ, float curZ, Vector3 strikeTargetPos)
	{
		// Fires only on the step where z moves from beyond the target to at or before it, that is,
		// once per crossing.
		if (oldZ > strikeTargetPos.z)
		{
			if (curZ <= strikeTargetPos.z)
			{				
				// Nudges the mark 0.05 off the target plane along z, with the direction depending
				// on whether the local player pitches or hits.
				strikeTargetPos.z += Player.instance.athleteType == Athlete.eAthlete.pitcher ? -0.05f : 0.05f;
				if (strikeMark != null){
					strikeMark.transform.position = strikeTargetPos;
					strikeMark.gameObject.SetActive(true);
					float time = DMResource.instance.ResetPlay	(strikeMark, true);
					// Hides the mark again after the time that ResetPlay returns for the effect.
					DMResource.instance.Disable(strikeMark, time, false);
				}
			}
		}
	}
	public Vector2 strikeZone{
		get{
			Vector3 size = GetComponent<Collider>().bounds.size;
			return new Vector2(size.x, size.y);
		}
	}
	void OnDrawGizmosSelected(){
		Color current = Gizmos.color;
		Gizmos.color = Color.white;
		Vector3 size = GetComponent<Collider>().bounds.size;
		Gizmos.DrawWireCube(transform.position, new Vector3(size.x, size.y, 0));
		Gizmos.color = current;
	}

	public float GetRatioFromDistance(float zCoor)
	{
		BoxCollider sZoneCol = instance.GetComponent<Collider>() as BoxCollider;
		// Reads the static instance's collider but this transform's position. With a depth of 2
		// and a centre z of 10, zCoor 11 gives 1 and zCoor 9 gives -1.
		float dist = sZoneCol.size.z * 0.5f;
		return (zCoor-transform.position.z) / dist;
	}

	public Vector3 LimitPitchingZone(Vector3 coor)
	{
		return coor;
	}
}
