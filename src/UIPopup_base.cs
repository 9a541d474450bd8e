/*
 * Plays show and hide animations on this object's Animation component. Start plays ani_show when
 * IsStartAnimation is set and that clip exists. HideButton runs HidePopupUI with ani_hide, which
 * waits for playback to end, calls callback once, and then destroys or deactivates the object
 * according to IsHideDestroy.
 */
using UnityEngine;
using System.Collections;
using static DMDelagate;
public class UIPopup_base : MonoBehaviour {
	public string ani_show="UIPop_NoticeShow";
	public string ani_hide="UIPop_NoticeHide";
	public float hide_speed=1f;
	public float show_speed=1f;
	public Callback callback;
	public bool IsStartAnimation =true;
	public bool IsHideDestroy =true;
	Animation ani;
	void Start () {
		if (IsStartAnimation&&GetComponent<Animation>()[ani_show]!=(TrackedReference)null) {
			ShowAni();
		}


	}

	public void ShowAni()
	{
		gameObject.SetActive (true);


		GetComponent<Animation>().Play(ani_show);
		GetComponent<Animation>()[ani_show].speed=show_speed;
	}

	public IEnumerator HidePopupUI(Animation anim,string s)
	{
		// A negative speed plays the clip backwards, so time is moved to the clip's end first.
		if(hide_speed<0f)
		{
			anim[s].time=anim[s].length;
		}
		anim[s].speed=hide_speed;
		anim.Play(s);
		while (anim.isPlaying) {
			yield return null;
		}
		if(callback!=null)
			callback();
		callback=null;
		if(IsHideDestroy)
		DestroyObject(transform.gameObject);
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void HideButton()
	{
		StartCoroutine (HidePopupUI (GetComponent<Animation> (), ani_hide));
	}
}
