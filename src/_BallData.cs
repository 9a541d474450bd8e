/*
 * Holds the ball prefabs and the pitching skill table for the scene, and Awake publishes the
 * static instance. InitScene replaces the two fly prefab fields with inactive scene instances, so
 * it must run before any ball flies. MakeBall creates balls under this transform, and
 * DestroyAllBalls removes them and clears the statics that point at them.
 */
using UnityEngine;

public class _BallData : MonoBehaviour {
	[System.Serializable]
	public class PitchingSkill:DMObjectRange {
		[SerializeField]
		public Vector3 offsetMin, offsetMax;

		[SerializeField]
		public float timeMin, timeMax;


		[SerializeField]
		public Vector3 finishMin, finishMax;

		[SerializeField]
		public float timeFinishMin, timeFinishMax;
		
		/// <summary>
		/// The velocity km H min/max by weight
		/// </summary>
		[SerializeField]
		public DMFloatRange weight = new DMFloatRange(0,1), speed = new DMFloatRange(50,80);

		/// <summary>
		/// This is linear and not clamped: with weight 0 to 1 and alpha 0.5 it gives 0.5. GetSpeed
		/// with speed 50 to 80 and alpha 0.5 gives 65, and with alpha 2 it gives 110.
		/// </summary>
		public float GetWeight(float alpha ) {
			return weight.min + (weight.max - weight.min)*alpha;
		}

		public float GetSpeed(float alpha ) {
			return speed.min + (speed.max - speed.min)*alpha;
		}

	}


	public PitchingSkill[] pitchingSkills;	

	public GameObject ballThrowObj;
	public GameObject ballFlyObj;
	public GameObject ballFlyPathObj;

	public GameObject ballObj;

	public GameObject  ballMesh;
	public static _BallData instance;

	void Awake() {
		instance = this;

	}

	public void InitScene() {
		ballFlyObj = (Instantiate(ballFlyObj) as GameObject);
		ballFlyObj.SetActive(false);

		ballFlyPathObj = (Instantiate(ballFlyPathObj) as GameObject);
		DMRender.instance.SetKeyMaterial(ballFlyPathObj.GetComponent<Renderer>()==null ? ballFlyPathObj.GetComponentInChildren<Renderer>() : ballFlyPathObj.GetComponent<Renderer>() ,"ball");
		DMRender.instance.SetTrailShader(ballFlyPathObj);
		ballFlyPathObj.SetActive(false);
	}

	/// <summary>
	/// The search is linear and returns the first skill whose key matches, or null if none does.
	/// </summary>
	public PitchingSkill GetSkill(string name ) {
		foreach(var skill in pitchingSkills) {
			if(skill.key == name ) {
				return skill;
			}
		}
		return null;
	}

	public _Ball MakeBall() {
		
		var tr = (Instantiate(ballObj) as GameObject).transform;
		// Parenting under this transform puts each ball in reach of the Pause/Resume loops and
		// DestroyAllBalls.
		tr.parent =transform;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.name =ballObj.name;
		
		var ball = tr.GetComponent<_Ball>();
		ball.Init();
		return ball;
	}

	public void DestroyAllBalls() {
		// Pivots are restored before the children are destroyed. The shared fly objects are only
		// deactivated, so later balls can reuse them.
		foreach(var b in GetComponentsInChildren<_Ball>()) 
		{
			if(b.ballThrow) 
			{
				b.ballThrow.RestorePivot();
			}
		}
		DMTransform.DestroyAllChilds(transform);
		_Ball.curBall = null;
		ballFlyObj.SetActive(false);
		ballFlyPathObj.SetActive(false);
		_BallFly.curBallTM = null;
		HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmGameObject("ballFly").Value = null;
	}
	
	public void PauseAllBalls() {
		foreach(var b in GetComponentsInChildren<_Ball>()) 
		{
			b.Pause();
		}
	}

	public void ResumeAllBalls() {
		foreach(var b in GetComponentsInChildren<_Ball>()) 
		{
			b.Resume();
		}
	}
}
