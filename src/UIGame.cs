/*
 * Runs the in-match touch UI for both batting and pitching. InitGame is called once to collect the
 * numbered skill and special buttons and to cache the touch control's starting position. Ready
 * then resets the per-pitch flags, chooses the control type and fills the skill menu from the
 * player's JSON skill data. A press calls the athlete's Ready and Begin, and a release calls End;
 * for a pitcher, GaugePress then stops the "Time" PlayMaker FSM and runs the callback captured at
 * press time. The component's enabled flag decides whether Update runs, and SetChangeRound makes
 * the next fill reload the icon resources.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;
using System.Linq;
using DMLibrary.Common;

public class UIGame : MonoBehaviour
{
	//-----------------------------
	// 設定操作タイプ
	public enum eBattingCtrl
	{
		Press,
		Rease,
	}
	/// <summary>
	/// SetControl sets this to Rease when the stored option string equals "true" or the league is
	/// pro, and to Press otherwise.
	/// </summary>
	[HideInInspector]
	public eBattingCtrl ctrl;

	//-----------------------------
	// UIの拡大/縮小アニメーションの管理
	public static UIGame instance;

	/// <summary>
	/// While this tween is still enabled, StartTimer waits for its onFinished event before starting
	/// the clock.
	/// </summary>
	public UITweener startTweener;
	/// <summary>
	/// StopTimer sets this and Ready clears it. While it is set, EnableTimer does nothing, so a
	/// start that was deferred until the tween finishes cannot bring back a clock that has already
	/// been stopped.
	/// </summary>
	bool isStopTimer;

	//-----------------------------
	// 打撃時関連
	public Transform touch;
	public Transform gaugeArea;
	public UIWidget area;
	public GameObject dragButton;
	public GameObject pressButton;

	/// <summary>
	/// Half of area.localSize. Update scales jogAlpha by it, e.g. an area of 200x100 gives
	/// (100,50), and a jogAlpha of (0.5,-1) places the jog at (50,-50).
	/// </summary>
	Vector2 playControlSize;
	/// <summary>
	/// In the code shown this is always the touch transform, assigned in SetControl.
	/// </summary>
	Transform playeControl;	// 使われているコントロール

	public Transform controlJog;
	/// <summary>
	/// Cached in InitGame and restored by SetControl, so each pitch starts from the original spot
	/// even after SetTimingAreaPosition has moved the control.
	/// </summary>
	Vector3 touchPosition;

	//-----------------------------
	// スキル関連
	public Transform	skillPivot;
	Camera uiCam;

	/// <summary>
	/// InitGame fills both lists in child-name order. SetSkillIcon indexes them with a running
	/// counter, so the matching skills must not outnumber the buttons or the indexing throws.
	/// </summary>
	List<Transform> skillButtons = new List<Transform>();
	List<Transform> specialButtons = new List<Transform>();
	/// <summary>
	/// The toggle last switched on through SelectSkill. It survives Ready so the same toggle is
	/// marked again, and it is cleared after a hitter uses a skill or when a pitcher's pick is not
	/// a regular pitching skill.
	/// </summary>
	GameObject selectSkill;
	/// <summary>
	/// Once true, the private SetSkillIcon only renames and activates a button and skips reloading
	/// its level, texture and name.
	/// </summary>
	bool	InitSkillResource;
	bool	InitSpecialSkillResource;

	// スキルのスポーンを決めるインスタンス
	Transform skillPivotSpawn;

	void Awake()
	{
		instance = this;
		// Starts disabled so Update does not run before a touch turns it on.
		enabled = false;
	}

	public void SetSkillPivotSpawn(GameObject pivot)
	{
		skillPivotSpawn = pivot.transform;
	}

	DMDelagate.Callback	playerCallback;

	public void StartTimer(DMDelagate.Callback callback)
	{
		// The handler is added as one-shot, so it runs for this finish only and does not pile up
		// across pitches.
		if(startTweener.enabled) {
			EventDelegate.Add(startTweener.onFinished,delegate(){
				EnableTimer(callback);
			}, true);
		}
		else {
			EnableTimer(callback);
		}
	}

	void EnableTimer(DMDelagate.Callback callback)
	{
		if(isStopTimer == true)return;

		// Only the first FSM named "Time" is enabled, and the callback runs once after it; if no
		// such FSM exists, the callback never runs.
		foreach(var p in GetComponents<PlayMakerFSM>()) {
			if(p.FsmName != "Time")continue;
			p.enabled = true;

			if(callback != null)callback();

			break;
		}
	}

	public void StopTimer()
	{
		isStopTimer = true;

		// Unlike EnableTimer, this raises setEndTime on every FSM named "Time", not just the
		// first.
		foreach(var p in GetComponents<PlayMakerFSM>()) {
			if(p.FsmName != "Time") {
				continue;
			}
			p.FsmVariables.FindFsmBool("setEndTime").Value = true;
		}
	}
	
	public void InitGame() {
		// スキルメニューのインスタンス取得
		skillPivot.gameObject.SetActive(false);
		// The names are built as "skill_0" plus the index, e.g. skill_00 through skill_09, then
		// skill_010. The search stops at the first missing name, so a gap hides every later
		// button.
		int idx = -1;
		while(true) {
			var skillButton = skillPivot.FindChild("skill_0"+ (++idx));
			if(skillButton == null)break;
			skillButtons.Add(skillButton);
		}

		idx = -1;
		while(true) {
			var specialButton = skillPivot.FindChild("special_0"+ (++idx));
			if(specialButton == null)break;
			specialButtons.Add(specialButton);
		}

		// 打撃UIの初期化
		touch.gameObject.SetActive(false);
		gaugeArea.gameObject.SetActive(false);

		// タッチ位置取得
		touchPosition = touch.position;
		// The position is cached before anything can move the control.
		uiCam = GetComponentInChildren<Camera>();
	}

	public void SetControl() {
		// 操作タイプと座標の初期化
		ctrl = (DMDataPrefs.GetString("option/battingControlB")=="true" || Tables.rootJson["league"]["pro"].AsBool) ? eBattingCtrl.Rease : eBattingCtrl.Press;
		
		// ドラッグ操作のイネーブル初期化
		timingReady = false;
		// バントの時は押して操作
		pressButton.SetActive((Player.instance.athleteType == Athlete.eAthlete.hitter && ctrl == eBattingCtrl.Press));

		// Exactly one of the two buttons is active: the press button only for a hitter on Press,
		// and the drag button otherwise, pitchers included.
		dragButton.SetActive(!(Player.instance.athleteType == Athlete.eAthlete.hitter && ctrl == eBattingCtrl.Press));

		// 使うコントロールを設定
		playeControl = touch;
		playeControl.gameObject.SetActive(true);

		// エリアと操作ジョグの座標設定
		playControlSize = this.area.localSize * 0.5f;
		controlJog.localPosition = Vector3.zero;
		touch.position = touchPosition;

		// エリアのサイズを設定
		playeControl.GetComponent<Collider>().enabled = true;
		var bounds = playeControl.GetComponent<Collider>().bounds;
		var area = (uiCam.WorldToScreenPoint (bounds.center + bounds.extents) - uiCam.WorldToScreenPoint(bounds.center));
		TouchArea.instance.SetAreaSize(new Vector2 (Mathf.Abs (area.x), Mathf.Abs (area.y)));
		playeControl.GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Per-pitch reset. IsDisableBattingSkill must be cleared before SetSkillIcon, or a hitter's
	/// special menu would stay hidden after a skill was used on the previous pitch.
	/// </summary>
	public void Ready() {
		isStopTimer = false;
		enabled = false;
		IsDisableBattingSkill = false;
		IsTouchPress = false;

		SetControl();

		SetSkillIcon();
	}
	
	public void SetSkillIcon() {
		var athlete = Player.instance.athlete;

		skillPivot.gameObject.SetActive(true);
		SetPivotPosition();

		// Every child is hidden first, so only the buttons filled below reappear.
		DMTransform.SetChildActive(skillPivot, false);

		var play = PlayerData.user;
		var skills = play.playJs["athlete"]["skills"].AsObject;
		int idx = -1;

		switch(athlete.athletePos) {
		case Athlete.eAthlete.pitcher:
			foreach(var skill in skills.Dict) {
				var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.pitching);
				if(skillJson == null)continue;
				SetSkillIcon(skill.Key, skillJson, skillButtons[++idx], play.GetSkill(skill.Key), InitSkillResource);
				
				// With nothing chosen, the first button is marked. Otherwise the match is by name,
				// which works because each button has been renamed to its skill key.
				if(selectSkill == null) {
					skillButtons[idx].SendMessage("Set", (idx == 0), SendMessageOptions.DontRequireReceiver);
				} else {
					skillButtons[idx].SendMessage("Set", (selectSkill.name == skillButtons[idx].name), SendMessageOptions.DontRequireReceiver);
				}
			}
			// idx is the last filled slot, so every slot after it is hidden.
			while (++idx < skillButtons.Count)
			{
				skillButtons[idx].gameObject.SetActive(false);
			}

			InitSkillResource = true;

			// スキル必殺技が使える時
			if(NetData.instance.playerData.data["furi"].AsInt >= 100) {
				// Specials are offered only when furi is at least 100; at 99 the pitcher sees only
				// the regular skills.
				idx = -1;
				foreach(var skill in skills.Dict) {
					var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.pitchingSpecial);
					if(skillJson == null)continue;

					SetSkillIcon(skill.Key, skillJson, specialButtons[++idx], skill.Value.AsInt, InitSpecialSkillResource);
					specialButtons[idx].SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
				}
				while(++idx < specialButtons.Count) {
					specialButtons[idx].gameObject.SetActive(false);
				}

				InitSpecialSkillResource = true;
			}
			break;
		// The empty branch skips specials while a batting skill is disabled or furi is under 100,
		// leaving all children hidden.
		case Athlete.eAthlete.hitter:
			// 打撃側で必殺技を使う場合
			if(IsDisableBattingSkill || NetData.instance.playerData.data["furi"].AsInt < 100) {
			}
			else {

				foreach(var skill in skills.Dict) {
					var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.battingSpecial);
					if(skillJson == null)continue;

					SetSkillIcon(skill.Key, skillJson, specialButtons[++idx], skill.Value.AsInt, InitSpecialSkillResource);
					specialButtons[idx].SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
				}
				// If the hitter already has a skill name, it is sent to the FSM and idx is reset
				// to -1 so the loop below hides every special button.
				if(!string.IsNullOrEmpty(Hitter.instance.GetSkillName())) {
					Hitter.instance.SendHitterSpecialFsm(Hitter.instance.GetSkillName());
					idx = -1;
				}
				while(++idx < specialButtons.Count) {
					specialButtons[idx].gameObject.SetActive(false);
				}
				InitSpecialSkillResource = true;
			}
			break;
		}
		// Removing DisableSkillPivot stops a pending fade-out finish from hiding the menu that is
		// now being shown again.
		var tween = skillPivot.GetComponent<UITweener>();
		EventDelegate.Remove(tween.onFinished, DisableSkillPivot);
		// 操作可能に設定
		DMTransform.SetChildMonoBehaviourEnable<UIButton>(skillPivot, true);
		tween.PlayForward();
	}

	/// <summary>
	/// Repeats the special-button part of SetSkillIcon without hiding children, showing the pivot
	/// or playing the tween, so the regular pitching buttons are left as they are.
	/// </summary>
	public void SetSpecialSkillIcon() {
		int idx = -1;

		var athlete = Player.instance.athlete;
		var play = PlayerData.user;
		var skills = play.playJs["athlete"]["skills"].AsObject;

		switch(athlete.athletePos) {
		case Athlete.eAthlete.pitcher:
			// スキル必殺技が使える時
			if(NetData.instance.playerData.data["furi"].AsInt >= 100) {
				foreach(var skill in skills.Dict) {
					var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.pitchingSpecial);
					if(skillJson == null)continue;

					SetSkillIcon(skill.Key, skillJson, specialButtons[++idx], skill.Value.AsInt, InitSpecialSkillResource);
					specialButtons[idx].SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
				}
				while(++idx < specialButtons.Count) {
					specialButtons[idx].gameObject.SetActive(false);
				}

				InitSpecialSkillResource = true;
			}
			break;
		case Athlete.eAthlete.hitter:
			// 打撃側で必殺技を使う場合
			if(IsDisableBattingSkill || NetData.instance.playerData.data["furi"].AsInt < 100) {
			}
			else {

				foreach(var skill in skills.Dict) {
					var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.battingSpecial);
					if(skillJson == null)continue;

					SetSkillIcon(skill.Key, skillJson, specialButtons[++idx], skill.Value.AsInt, InitSpecialSkillResource);
					specialButtons[idx].SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
				}
				if(!string.IsNullOrEmpty(Hitter.instance.GetSkillName())) {
					Hitter.instance.SendHitterSpecialFsm(Hitter.instance.GetSkillName());
					idx = -1;
				}
				while(++idx < specialButtons.Count) {
					specialButtons[idx].gameObject.SetActive(false);
				}
				InitSpecialSkillResource = true;
			}
			break;
		}
	}

	public void SetChangeRound() {
		// Clearing both flags makes the next fill reload levels, textures and names.
		InitSkillResource = false;
		InitSpecialSkillResource = false;
	}

	/// <summary>
	/// The button is always renamed to the key because selection matches by that name. The level is
	/// shown plus one, so a level of 0 reads "LV.1", and the texture and name are written to both
	/// the main and the "check" children.
	/// </summary>
	void SetSkillIcon(string key, JSONNode skillJson, Transform skillBtn, int lv, bool isSetResource) {
		skillBtn.name = key;
		skillBtn.gameObject.SetActive(true);

		if(isSetResource)return;

		var lvLabel = skillBtn.FindChild("lv").GetComponent<UILabel>();
		lvLabel.text = "LV."+ (lv + 1);

		var skillTex = PlayerData.user.skillTexList[key].texture;
		var check = skillBtn.FindChild("check").transform;
		
		var texLabel = skillBtn.FindChild("icon").GetComponent<UITexture>();
		texLabel.mainTexture = skillTex;
		var texLabel2 = check.FindChild("icon2").GetComponent<UITexture>();
		texLabel2.mainTexture = skillTex;

		var skillName = skillBtn.FindChild("name").GetComponent<UILabel>();
		var skillName2 = check.FindChild("name2").GetComponent<UILabel>();

		var name = (string)skillJson["name"];
		skillName.text = name;
		skillName2.text = name; 
	}

	/// <summary>
	/// SkillPivotの座標セット
	/// </summary>
	void SetPivotPosition() {
		// Skillのスポーン座標が無い時はリターン
		if (skillPivotSpawn == null)
			return;
		// 指定位置を画像座標に変換してx座標を設定
		var worldPos = GameCamera.instance.GetComponent<Camera>().WorldToScreenPoint(skillPivotSpawn.position);
		// The spawn point is projected to the screen with the game camera and then back into UI
		// space, and only x is copied, so the menu keeps its height and depth.
		var uiPos = uiCam.ScreenToWorldPoint(worldPos);
		var pos = skillPivot.position;
		pos.x = uiPos.x;
		skillPivot.position = pos;
	}

	/// <summary>
	/// スキルを選択
	/// </summary>
	public void SelectSkill() {
		// UIToggle.current is the toggle that fired, and the call on un-checking is ignored.
		if(!UIToggle.current.value)return;
		selectSkill = UIToggle.current.gameObject;
		SelectSkillFromName(UIToggle.current.name);
	}

	void SelectSkillFromName(string skillName) {
		Player.instance.athlete.SetSkillName(skillName);
		Player.instance.SetSkillWeightFromName(skillName);

		// 打撃側はニード型
		if(Player.instance.athlete.athletePos == Athlete.eAthlete.hitter) {
			// 必殺技
			Hitter.instance.SendHitterSpecialFsm(skillName);
			// 必殺がONのエフェクト解除
			selectSkill.SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
			// A hitter's skill fires at once, so the selection is dropped, batting skills stay
			// disabled until Ready, and the menu fades out.
			selectSkill = null;
			// 打撃スキルを使ってない設定
			IsDisableBattingSkill = true;

			// メニューのフェードアウト設定
			SetFadeOutSkillBtn();
		}
		// 投球側はボールの軌跡が出現
		else {
			BallTrail.instance.Play();
		}
	}

	public void DisableSkillPivot() {
		// Buttons are enabled again before hiding, so the menu is clickable the next time it
		// appears.
		DMTransform.SetChildMonoBehaviourEnable<UIButton>(skillPivot, true);
		skillPivot.gameObject.SetActive(false);
	}

	void SetTimingAreaPosition(Vector3 position) {
		// The control moves only when it is named "touchArea", and it keeps its own z so its depth
		// stays the same.
		if(playeControl.name != "touchArea") {
			return;
		}
		position.z = playeControl.position.z;
		playeControl.position = position;
	}
	
	public void callbackHitterState(Hitter.eState state, object val) {
		switch(state) {
		case Hitter.eState.Empty:
			// Empty while not swinging reopens the skill menu and the control; Whiff and Hit do
			// nothing here.
			if(Player.instance.IsSwing == true) {
				return;
			}
			SetSkillIcon();
			// 操作エリアの表示
			playeControl.gameObject.SetActive(true);
			break;
		case Hitter.eState.Whiff:
		case Hitter.eState.Hit:
			break;

		}
	}
	
	//---------------------------------------
	/// <summary>
	/// 選択用アイコンをフェードアウト設定
	/// </summary>
	public void SetFadeOutSkillBtn() {
		// The buttons are disabled at once to block taps during the fade, and the one-shot finish
		// handler hides the pivot.
		var tween = skillPivot.GetComponent<UITweener>();
		tween.PlayReverse();
		EventDelegate.Add(tween.onFinished, new EventDelegate(DisableSkillPivot), true);
		DMTransform.SetChildMonoBehaviourEnable<UIButton>(skillPivot, false);
	}

	/// <summary>
	/// Player操作を開始
	/// </summary>
	[HideInInspector]
	public bool	IsTouchPress;
	/// <summary>
	/// Set by SelectSkill on a hitter's skill use and cleared by Ready. It stops the special menu
	/// from refilling and stops TouchPress from fading an already hidden menu.
	/// </summary>
	public bool IsDisableBattingSkill;

	public void TouchPress() {
		var player = Player.instance;
		var touchArea = TouchArea.instance;
		// The touch point is converted through the child UI camera before the timing area is
		// moved.
		SetTimingAreaPosition(GetComponentInChildren<Camera>().ScreenToWorldPoint(Input.mousePosition));

		if(player.athleteType == Athlete.eAthlete.pitcher) {
			selectSkill.SendMessage("Set", false, SendMessageOptions.DontRequireReceiver);
			if(Tables.instance.GetSkill(selectSkill.name, Tables.eSkillType.pitching) == null) {
				selectSkill = null;
			}

			// Assumes selectSkill is set. A special is not a regular pitching skill, so its
			// selection was dropped just above and the next Ready marks the first button. Below,
			// actCallback is moved into playerCallback and the TouchArea copy is nulled, so it
			// runs only through GaugePress, which puts it back.
			BallTrail.instance.Stop();
			touchArea.ShowBallIcon(true);
			touchArea.UpdatePitcingIcon();

			// 設定されているコールバックで実行
			// 前に必殺技を撃っていると前の設定を実行しちゃうので
			playerCallback = TouchArea.instance.actCallback;
			// タッチエリアと操作リストのコールバックが合致しないように
			TouchArea.instance.actCallback = null;
		}
		else {
			// Hitters instead receive state changes through callbackHitterState.
			player.callbackHitterState = callbackHitterState;
		}
		IsTouchPress = true;

		if(IsDisableBattingSkill == false) {
			SetFadeOutSkillBtn();
		}

		player.athlete.Ready(true);
		player.athlete.Begin();
		enabled = true;
	}

	/// <summary>
	/// TouchAreaが接触を外れた時に実行
	/// </summary>
	public void TouchRelease()
	{
		// A release without a matching press is ignored.
		if(!IsTouchPress)return;
		IsTouchPress = false;
		playeControl.gameObject.SetActive(false);

		var player = Player.instance;

		player.athlete.End();

		// タイミングバーを非アクティブにして、ボールの停止をやめる
		if(player.athleteType == Athlete.eAthlete.pitcher) {
			// A pitcher's release goes straight on to stopping the timer and acting.
			GaugePress();
		}
		enabled = false;
	}

	/// <summary>
	/// Set by TimingReady and cleared by SetControl. It decides whether TimingPress must start the
	/// stance itself and whether Update is turned on again afterwards.
	/// </summary>
	bool timingReady;
	/// <summary>
	/// タイミングが始まったら実行
	/// </summary>
	public void TimingReady()
	{
		pressButton.gameObject.SetActive(true);
		playeControl.gameObject.SetActive(true);

		// 操作フラグを立てる
		timingReady = true;

		var player = Player.instance;
		// 打撃の構えアニメーションへ戻す
		player.athlete.Ready(true);
		// Update is turned off because the press button has already been shown here.
		player.athlete.Begin();
		enabled = false;
	}
	
	/// <summary>
	/// タイミングが押されたら実行
	/// </summary>
	public void TimingPress()
	{
		// Without TimingReady, the stance is started here. After the ready animation ends, Update
		// is turned on so it can bring back the press button once the hitter is idle.
		var player = Player.instance;
		if(!timingReady) {
			player.athlete.Ready(true);
			player.athlete.Begin();
		}
		
		pressButton.gameObject.SetActive(false);
		player.athlete.WaitToAnim(Hitter.instance.readyHash, delegate {
			player.athlete.End();

			// バントと投球の時は矢印ボタン消す
			if(!timingReady) {
				enabled = true;
			}
		});
	}

	public void HideControlUI()
	{
		// Clearing IsTouchPress makes a later TouchRelease do nothing.
		IsTouchPress = false;
		// UIとPlayerコントロールの非表示
		skillPivot.gameObject.SetActive(false);
		playeControl.gameObject.SetActive(false);
		
		enabled = false;
	}
	
	void Update() {
		// ドラッグタイプの時の処理
		if(dragButton.activeSelf) {
			// Drag mode: the jog follows the touch area's normalised offset, scaled by the
			// half-size of the area.
			var playerConDef = TouchArea.instance.jogAlpha;
			controlJog.localPosition = new Vector3 (playControlSize.x * playerConDef.x, playControlSize.y * playerConDef.y, 0);
		}
		// プッシュタイプの時の処理
		else {
			// Press mode polls until the idle animation, then re-shows the button and stops
			// polling.
			if(Player.instance.athlete.IsAnimation(Hitter.instance.idleHash)) {
				// 待機状態になったらボタンを押すのを可能にする
				pressButton.gameObject.SetActive(true);
				enabled = false;
			}
		}
	}

	
	/// <summary>
	/// 打者の状態取得
	/// </summary>
	public void GaugePress() {
		// The timer is stopped first, so a deferred EnableTimer cannot restart it.
		StopTimer ();

		// バントの時にタイミングバーを非表示にする
		TouchArea.instance.SetTimingValue();

		SetPlayerAct();
	}

	public void SetPlayerAct() {
		// Fixes the gauge weight at 1, runs the callback captured by TouchPress, and hands it back
		// to TouchArea for later use.
		Player.instance.SetSkillWeightFromGauge(1);
		playerCallback();
		TouchArea.instance.actCallback = playerCallback;

		gaugeArea.gameObject.SetActive(false);
	}
}
