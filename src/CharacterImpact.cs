/*
 * Waits for a character's Animator to reach the last step of the batting state named by
 * Hitter.instance.battingHash, then sets the "Stop" trigger, sets Time.timeScale to a chosen value
 * and invokes a callback. GetAdd reuses the component already on the character or adds one,
 * WaitImpact arms it by enabling it, and FixedUpdate polls layer 0 each physics step until it
 * disables the component again.
 */
using UnityEngine;
using static DMDelagate;

//スローカメラ
public class CharacterImpact : MonoBehaviour
{
   /// <summary>
   /// Taken from the first nonzero normalizedTime after the state read exactly 0, plus 0.001;
   /// WaitImpact leaves it as is, so it changes only when a restart of the state is seen.
   /// </summary>
   private float normalStep;
   private bool IsStart;
   private Callback waitCallback;
   private Animator anim;
   private bool finishAnimatorStop;		//アニメーションを停止して終了
   /// <summary>
   /// Set instead of finishing when finishAnimatorStop is true, so the next FixedUpdate takes the
   /// branch at its top.
   /// </summary>
   private bool IsAnimatorStop = false;
   private float finishTimeScale;		//終了時のスケール設定
   private bool adjustFixedDeltaTime; 	//リセット時に設定するかどうか

	//チームごとに付与する
	public static CharacterImpact GetAdd(Character chr)
	{
		CharacterImpact ci = chr.GetComponent<CharacterImpact>();
		if(ci==null) ci = chr.gameObject.AddComponent<CharacterImpact>();
		return ci;
	}

	private void Awake()
	{
		// Unity does not call FixedUpdate on a disabled component, so nothing is polled until
		// WaitImpact enables it.
		enabled = false;
	}

	private void Start()
	{
		anim = GetComponent<Animator>();
	}

	//スタートで呼び出す
	public void WaitImpact(Callback waitCallback,bool finishAnimatorStop,float finishTimeScale,bool adjustFixedDeltaTime)
	{
		this.waitCallback = waitCallback;
		IsStart = false;
		enabled = true;
		IsAnimatorStop = false;
		this.finishAnimatorStop = finishAnimatorStop;
		this.finishTimeScale = finishTimeScale;
		this.adjustFixedDeltaTime = adjustFixedDeltaTime;
	}

	//打者のモーション情報
	public void FixedUpdate()
    {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);

		if(IsAnimatorStop)
		{
			//アニメーションストップしたあと、終了タイムスケールにしてアニメーションも止める
			if(finishTimeScale != Time.timeScale)
			{
				Time.timeScale = finishTimeScale;
				if(adjustFixedDeltaTime)
				{
					// Example: finishTimeScale 0.5 gives fixedDeltaTime 0.0085.
					Time.fixedDeltaTime = 0.017f * finishTimeScale;
				}
			}
			anim.enabled = false;
			enabled = false;
			if(waitCallback != null)waitCallback();			
			return;
		}

		if(info.nameHash != Hitter.instance.battingHash)
		{
			return;
		}

		if(info.normalizedTime == 0f)
		{
			IsStart = true;
		}
		else if(IsStart == true)
		{
			if(info.normalizedTime > 0f)
			{
		      normalStep = info.normalizedTime + 0.001f;
		      IsStart = false;
			}
		}
      	// Example: normalStep 0.021 (one step's progress) and normalizedTime 0.98 sum past 1, so the
      	// swing is stopped on its last step.
      	if(info.normalizedTime + normalStep < 1f)return;

		anim.SetTrigger("Stop");
        anim.speed = 1f;
		Debug.Log("AnmationStop");

		// The finish happens in this same step, including setting skipPath to 1 on the current
		// ball's flight object.
		if(finishAnimatorStop == false)
		{
			if(finishTimeScale != Time.timeScale)
			{
				Time.timeScale = finishTimeScale;
				if(adjustFixedDeltaTime) 
				{
					Time.fixedDeltaTime = 0.017f * finishTimeScale;
				}
			}
			
			if(waitCallback != null)waitCallback();
			if(_Ball.curBall != null)_Ball.curBall.ballFlyObj.skipPath = 1;
			enabled = false;
		}
		else
		{
			IsAnimatorStop = true;
		}
    }
}
