/*
 * Keeps the two devices of an online at-bat in step, with one side pitching and the other hitting.
 * Each ppX method receives the peer message named by the same string in p2p.Send or MakeData. Init
 * announces the player. ReadySend waits for idle animations and then exchanges ppReadyPlayer, and
 * PlayReady opens the round, in which the pitcher's timer sends ppStartTimer. The pitcher's
 * SendThrowBall sends ppPitching and plays the throw locally, while the hitter replays it in
 * ppPitching. The hitter answers with ppBatting from Swing, or with a NotSwing report from
 * SendNotSwingDelay. ppMask makes each round message count only once until the next ready exchange
 * clears it.
 */
using UnityEngine;
using System.Collections;
using System;
using DMSimpleJSON;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	public static Player instance;

	DMGoogleP2P p2p;
	[HideInInspector]public Athlete athlete;
	[HideInInspector]public Athlete enemy;
    /// <summary>
    /// One bit per ePP value, set when that message is first accepted in the current round.
    /// </summary>
    [HideInInspector] uint ppMask;
	[HideInInspector]public bool IsMyReady = false;
	[HideInInspector]public bool IsEnemyReady = false;
	public Hitter.CallbackHitterState	callbackHitterState = null;	
	[HideInInspector] public bool IsSwing = false;
	bool IsWindUp = false;
	[HideInInspector] public bool IsSwingAfterWindUp = false;
	[HideInInspector]public string	recvJudgment = null;

	/// <summary>
	/// The values are distinct powers of two, so all four flags fit in ppMask together.
	/// </summary>
	public enum ePP
	{
		ppStartTimer	= 1,
		ppBatting		= 2,
		ppPitching		= 4,
		ppJudgment		= 8,
	}

	void Awake()
	{
		instance = this;

	}

	// Use this for initialization
	void Start () {
		tag = "Player";	
	}

    /// <summary>
    /// Returns true and sets the flag the first time; any repeat returns false. Starting from 0,
    /// ppBatting (2) makes the mask 2 and returns true, and a second ppBatting finds 2 &amp; 2 != 0
    /// and returns false.
    /// </summary>
    bool CheckPPMask(ePP pp)
    {
        if ((ppMask & (uint)pp) != 0)
        {
            return false;
        }
        ppMask |= (uint)pp;
        return true;
    }

	public void Init(Athlete athlete, Athlete enemy)
	{
		this.athlete = athlete;
		this.enemy = enemy;
		tag = "Player";
		p2p = FB2Native.gpa.MakeP2P(gameObject, "Player");
		p2p.Send("ppInitPlayer");
	}
	public void ppInitPlayer(JSONNode json)
	{
		Tables.rootJson["game"]["isEnemyInit"] = "true";
	}

	public void SetControlZone(){
		athlete.controlZone.gameObject.SetActive(true);
		athlete.controlZone.GetComponentInChildren<TouchArea>().SetInstance();
		TouchArea.instance.ShowBatIcon(false);
		TouchArea.instance.ShowBallIcon(false);
		StrikeZone.instance.Show(false);
	}

	public Athlete.eAthlete athleteType{
		get{ return athlete.athletePos; }
	}

	public void StartGame(){
		if (athlete.athletePos == Athlete.eAthlete.pitcher){
			TouchArea.instance.transform.position = Pitcher.instance.transform.position;
		}
		if (athlete.athletePos == Athlete.eAthlete.pitcher){
			TouchArea.instance.actCallback = SendEventThrowBall;
		}else{
			TouchArea.instance.actCallback = Swing;
			TouchArea.instance.CaclBatScale(athlete.character.batCollider);
		}
	}

	public void ReadySend()
	{
		IsWindUp      = false;
		IsSwingAfterWindUp = false;
		// Clears the previous round's judgment so a stale value cannot be read in the new round.
		recvJudgment  = null;
		Hitter.instance.InitState();
		Catching.instance.IsCatching = false;
		SetSkillWeightFromName (athlete.GetSkillName());
		StrikeZone.instance.targetObj.localPosition = Vector3.zero;
		StartCoroutine(ReadySendDelay());
	}

	public void SetSkillWeightFromName(string skillName)
	{
		// A pitching skill scales its level by 98. Any other skill divides its value by the number
		// of skillUpgrade entries: a value of 3 with 10 entries gives 0.3.
		if ( Tables.instance.GetSkill (skillName, Tables.eSkillType.pitching) != null)
		{
			athlete.SetSkillWeight (PlayerData.user.GetSkill (skillName) / 98f);
		}else{
			float weight = PlayerData.user.GetSkills()[skillName].AsFloat / Tables.instance.upgradeJson["skillUpgrade"].Count;
			athlete.SetSkillWeight(weight);
		}
	}

	public void SetSkillWeightFromGauge(float gauge)
	{
		// Resets to the base weight first, so repeated gauge calls do not compound. With base 0.3
		// and gauge 0.5 the result is 0.15.
		SetSkillWeightFromName(athlete.GetSkillName());	
		athlete.SetSkillWeight(athlete.GetSkillWeight() * gauge);
	}

	IEnumerator ReadySendDelay(){
		Animator myAnim = athlete.GetComponentInChildren<Animator>();
		Animator youAnim = enemy.GetComponentInChildren<Animator>();
		// The pitcher waits only for its own idle pose and starts its round at once. The hitter
		// also waits for the opponent's idle pose, then sets IsMyReady and lets ReadyCheck decide.
		if (athlete.athletePos == Athlete.eAthlete.pitcher){
			while (!DMRenderTarget.instance.IsRenderTarget || myAnim.GetCurrentAnimatorStateInfo(0).nameHash != athlete.idleHash){
				yield return null;
			}
			p2p.Send("ppReadyPlayer");	
			PlayReady();
		}else{
			while	(!DMRenderTarget.instance.IsRenderTarget || 
				     myAnim.GetCurrentAnimatorStateInfo(0).nameHash != athlete.idleHash || 
				     youAnim.GetCurrentAnimatorStateInfo(0).nameHash != enemy.idleHash)
			{
				yield return null;
			}
			
			p2p.Send("ppReadyPlayer");			
			IsMyReady = true;
			ReadyCheck();
		}
		Tables.rootJson["game"]["readyIdle"] = "true";
	}
	public void ppReadyPlayer(JSONNode json)
	{
        // A ready message opens a new round, so every round message becomes acceptable again.
        ppMask = 0;
		IsEnemyReady = true;
		ReadyCheck();
	}
	void ReadyCheck(){
		// Both flags must be set, by our own ReadySendDelay and by the peer's ppReadyPlayer, in
		// either order.
		if (IsEnemyReady == false || IsMyReady == false)
			return;
		PlayReady();
	}
	void PlayReady(){
        // Clears the round flags and the mask here too, so the next round starts from a clean
        // state.
        ppMask = 0;
		StrikeZone.instance.Show(true);
		IsMyReady = false;
		IsEnemyReady = false;
		IsSwing = false;
		if (athlete.athletePos == Athlete.eAthlete.pitcher){
			enemy.Ready(true);			
		}
		athlete.controlZone.gameObject.SetActive(true);
		UIGame.instance.Ready();		
		if (athlete.athletePos == Athlete.eAthlete.pitcher){			
			// Only the pitcher drives the timer. Its callback tells the hitter to start its own
			// timer through ppStartTimer.
			UIGame.instance.StartTimer(() =>{
				p2p.Send("ppStartTimer");
			});
		}
	}
	public void ppStartTimer(JSONNode json){
        if (CheckPPMask(ePP.ppStartTimer) == false)
        {
            return;
        }
        UIGame.instance.StartTimer(null);                
	}
	public void TimeOver(){
		// Forces a press if the player never touched, so the end-of-turn UI runs the same path as
		// a real input.
		if (UIGame.instance.IsTouchPress == false){
			UIGame.instance.TouchPress();
		}
		athlete.Ready(true);
		athlete.End();
		TouchArea.instance.SetTimingValue(1);
        UIGame.instance.HideControlUI();
        UIGame.instance.SetPlayerAct();	
	}

	void Swing (){	
		// Records whether the pitcher's windup had begun, which ppPitching marks, at the moment of
		// the swing.
		IsSwingAfterWindUp = IsWindUp;
		float animSpeed	   = GetStat(PlayerData.eStat.impact, "speed");
		TouchArea touchArea    = TouchArea.instance;
		athlete.WaitToAnim (Hitter.instance.battingHash, () => {
			athlete.Ready(false);			
		});	
		
		Batting batting        = Hitter.instance.GetComponentInChildren<Batting>();
		batting.Swing(touchArea.areaAlpha, animSpeed, touchArea.batTM.GetComponentInChildren<CapsuleCollider>(), (Hitter.eState STATE, System.Object SWING) =>{
			if (callbackHitterState != null){
				callbackHitterState(STATE, SWING);
			}
			switch(STATE)
			{
				// An empty swing only plays local feedback and returns before the send, so the
				// peer never hears of it.
				case Hitter.eState.Empty:			
					Impact.instance.SendExample();			
					GetComponentInChildren<CharacterImpact>().WaitImpact(null, false, 1f, false);				
					return;
				case Hitter.eState.Whiff:
					IsSwing = true;
					// A real swing cancels the pending NotSwing report. Stopping by name works
					// only because HitterUpdateBall starts the coroutine by that same string.
					StopCoroutine("SendNotSwingDelay");
					break;
				case Hitter.eState.Hit:
					IsSwing = true;
					StopCoroutine("SendNotSwingDelay");
					StrikeZone.instance.Show(false);
					FallowBat.instance.enabled = false;
					break;
				default:
					// Any other state returns without sending.
					return;
			}
			
			Hitter.Swing swing = (Hitter.Swing)SWING;
			// The message carries the skill name, the state as an int, and the swing's own fields
			// written by swing.Write, which the receiver reads back through new
			// Hitter.Swing(json).
			JSONNode send = JSONNode.Parse(p2p.MakeData("ppBatting"));
			send["skillName"] = athlete.GetSkillName();
			send["state"].AsInt = (int)STATE;
			swing.Write(send);
			p2p.Send(send);			

			TouchArea.instance.ShowBatIcon(false);
		});
	}
	void ppBatting(JSONNode json){
        if (CheckPPMask(ePP.ppBatting) == false)
        {
            return;
        }
		IsMyReady = false;
		IsEnemyReady = false;
		Tables.rootJson["game"]["pitchingIdle"] = "false";

		// The NotSwing report carries no skillName, so the hitter's skill changes only when the
		// message has one.
		if (json.AsObject.ContainsKey("skillName")){
			Hitter.instance.SetSkillName( json["skillName"].Value);
			Hitter.instance.SendHitterSpecialFsm (Hitter.instance.GetSkillName());
		}		
		Hitter.eState eSTATE  = (Hitter.eState)json["state"].AsInt;
		Hitter.Swing swing = new Hitter.Swing(json);
		Hitter.instance.Hitting(eSTATE, swing);
	}

	Vector3 SetBallTargetPosition(float random){
		Transform target = StrikeZone.instance.targetObj;
		// -1 marks a miss and puts the target back at the zone centre. Any other value adds a
		// random x/y offset from DMPhysics.RandomVector2 to the target's world position.
		if (random == -1){
			target.localPosition = Vector3.zero;
		}else{
			Vector2 pos = DMPhysics.RandomVector2(random);
			Vector3 tPos = target.position;
			tPos.x += pos.x;
			tPos.y += pos.y;
			target.position = StrikeZone.instance.LimitPitchingZone(tPos);
		}
		return target.position;
	}
    public void SendEventThrowBall()
    {
		athlete.WaitToAnim (athlete.readyHash, () => {
			athlete.Ready(false);
            if (gameObject != null)
            {
                PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "Pitching");
                fsm.SendEvent("GAME / TIMING");
            }
		});
    }
	/// <summary>
	/// Runs on the pitcher. It stores the pitch in the shared game table, sends the same data to
	/// the hitter, and starts the local throw half a second later.
	/// </summary>
	public void SendThrowBall(JSONNode json){
		JSONNode table         = Tables.instance.GetData("game");
		table["readyIdle"]     = "false";
		table["pitchingIdle"]  = "true";
		table["timing"]        = json["judgment"];
		table["force"]         = json["force"].Value;
		table["impactDiameter"]= json["impactDiameter"].Value;
		JSONNode send 	       = JSONNode.Parse(p2p.MakeData("ppPitching"));		

		float random 		   = json["random"].AsFloat;
		Vector3 ballSpot	   = SetBallTargetPosition(json["judgment"].Value == "miss" ? -1f : random);
		// The incoming weight scales the current skill weight: 0.8 × 0.5 gives 0.4.
		float weight           = json["weight"].AsFloat * Pitcher.instance.GetSkillWeight();
		
		Pitcher.instance.SetSkillWeight(weight);

		send["force"]          = json["force"];
		send["skillName"]      = Pitcher.instance.GetSkillName();
		// Written with the invariant culture so the decimal point is always '.', whatever the
		// device locale, when the peer reads it with AsFloat.
		send["skillWeight"]    = weight.ToString(System.Globalization.CultureInfo.InvariantCulture);
		// Sends the final target spot so the hitter aims the ball at the same point.
		send["position"]	   = DMData.Vector3toJson(ballSpot);
		send["judgment"]	   = json["judgment"].Value;
		send["time"]		   = table["time"].Value;
		send["impactDiameter"] = json["impactDiameter"].Value;
		p2p.Send(send);
		Invoke("Pitching", 0.5f);
	}
	void Pitching(){
		Pitching pitching = Pitcher.instance.GetComponentInChildren<Pitching>();
        // Set in the Windup callback and used in BallThrow, so the throw relies on Windup being
        // reported before BallThrow.
        _BallThrow thorw = null;
        pitching.ThrowBall(Pitcher.instance.GetSkillName(), (Pitcher.eState eSTATE, _Ball _BALL) =>
        {
            switch (eSTATE)
            {
                case Pitcher.eState.Windup:
                    Hitter.instance.Ready(true);
                    enemy.Ready(true);
                    thorw = _BALL.Throw(Pitcher.instance.throwSkillName, Pitcher.instance.throwSkillWeight);
                    athlete.character.EquipThrowBall(thorw.transform);
                    break;

                case Pitcher.eState.BallThrow:
                    thorw.Throw(_BALL.transform, pitching.ballEquip, 1f);
                    break;

                case Pitcher.eState.EndMotion:
                    break;
            }
        });
		 TouchArea.instance.ShowBallIcon(false);
	}
	/// <summary>
	/// Runs on the hitter. It mirrors the pitch from the message, stops the countdown, and replays
	/// the throw toward the sent target.
	/// </summary>
	void ppPitching(JSONNode json)	{
        if (CheckPPMask(ePP.ppPitching) == false)
        {
            return;
        }
		IsMyReady = false;
		IsEnemyReady = false;

		JSONNode table       = Tables.instance.GetData("game");
		table["readyIdle"]   = "false";
		table["timing"]      = json["judgment"].Value;
		table["force"]       = json["force"].Value;
		table["time"]		 = json["time"].Value;
		table["impactDiameter"]	= json["impactDiameter"].Value;
		UIGame.instance.StopTimer();
		Pitcher pitcher      = Pitcher.instance;
		pitcher.SetSkillName(json["skillName"]);
		pitcher.SetSkillWeight(json["skillWeight"].AsFloat);	
		// The miss emoticon is shown only if a root object named UIEmoticon exists.
		if (json["judgment"].Value == "miss")
		{
			GameObject obj = GameObject.Find("/UIEmoticon");
			if (obj){
				PlayMakerFSM.FindFsmOnGameObject(obj, "FSM").SendEvent("UI / MISS");
			}
		}		
		StrikeZone.instance.targetObj.position = DMData.Json2Vector3(json["position"].AsArray);

		_BallThrow thorw   = null;
		Pitching pitching    = Pitcher.instance.GetComponentInChildren<Pitching>();
        pitcher.Ready(true);
        pitcher.WaitToAnim(pitcher.readyHash, () => {
            pitching.ThrowBall(Pitcher.instance.GetSkillName(), (Pitcher.eState eSTATE, _Ball _BALL) =>
            {
                switch (eSTATE)
                {
                    case Pitcher.eState.Windup:
                        // Marks that the windup has started, which Swing copies into
                        // IsSwingAfterWindUp.
                        IsWindUp = true;
                        thorw = _BALL.Throw(Pitcher.instance.throwSkillName, Pitcher.instance.throwSkillWeight);
                        enemy.character.EquipThrowBall(thorw.transform);
                        break;

                    case Pitcher.eState.BallThrow:
                        UIGame game = UIGame.instance;
                        // Subscribes so the hitter learns when the ball's flight ends and can
                        // report a missed swing.
                        _BALL.callbackState += HitterUpdateBall;
                        thorw.Throw(_BALL.transform, pitching.ballEquip, 1f);
                        if (Tables.rootJson["league"]["pro"].AsBool == false)
                        {
                            // Outside the pro league the bat is drawn toward the ball. With an
                            // enemy stat of 0.5 and an impactDiameter of 0.2, impact = 1.1; a
                            // diameter of 2 then gives tda = 2.2, and the radius passed is 1.1.
                            float impact = 1f + PlayerData.enemy.GetStat(PlayerData.eStat.pitch, "impactDiameter") * Tables.rootJson["game"]["impactDiameter"].AsFloat;
                            float tda = GetStat(PlayerData.eStat.impact, "diameter") * impact;
                            TouchArea.instance.BatToTarget(thorw, tda * 0.5f);
                        }
                        // In press control, the timing input is armed and the skill button is
                        // disabled once the ball leaves the hand.
                        if (game.ctrl == UIGame.eBattingCtrl.Press){
                            game.TimingReady();
                            game.IsDisableBattingSkill = true;
                            game.SetFadeOutSkillBtn();
                        }
                        break;

                    case Pitcher.eState.EndMotion:
                        break;
                }
            });
        });
	}

	public float GetStat(PlayerData.eStat stat, string prop){
		return PlayerData.user.GetStat(stat, prop);
	}
	IEnumerator SendNotSwingDelay(_Ball ball){
		yield return new WaitForSeconds(Impact.instance.sendDelayNotSwing);
		// If no swing happens within the delay, the hitter reports NotSwing so the pitcher's side
		// can continue.
		if (IsSwing == false){
			Impact.instance.SendEvent("notSwing", null);
			JSONNode send = JSONNode.Parse(p2p.MakeData("ppBatting"));
			Hitter.Swing swing = new Hitter.Swing();		
			send["state"].AsInt = (int)Hitter.eState.NotSwing;
			swing.Write(send);
			p2p.Send(send);
		}

		// This cleanup runs whether or not a swing happened before the delay ended.
		TouchArea.instance.enabled = false;			
		FallowBat.instance.enabled = false;
		ball.ballThrow.RestorePivot();
		if (ball)
			Destroy(ball.gameObject);
	}
	void HitterUpdateBall(_Ball ball, _Ball.eState result){
		switch (result){
		case _Ball.eState.throwEnd:
			if (IsSwing == false)
			{
				// The ball is hidden rather than destroyed, because SendNotSwingDelay still needs
				// it until its delay ends.
				foreach (Renderer r in ball.GetComponentsInChildren<Renderer>()){
					r.enabled = false;
				}
				// Started by string name so Swing can cancel it with
				// StopCoroutine("SendNotSwingDelay").
				StartCoroutine("SendNotSwingDelay", ball);
			}else{
				TouchArea.instance.enabled = false;
				FallowBat.instance.enabled = false;
				ball.ballThrow.RestorePivot();
				Destroy(ball.gameObject);
			}
			break;
		case _Ball.eState.flyEnd:
			Destroy(ball.gameObject);
			break;
		}
	}	
	public void SendJudgment(string judgment){
		JSONNode send = JSONNode.Parse(p2p.MakeData("ppJudgment"));
		send["judgment"] = judgment;
		p2p.Send(send);
	}
	void ppJudgment(JSONNode json){
        if (CheckPPMask(ePP.ppJudgment) == false)
        {
            return;
        }
		recvJudgment = json["judgment"].Value;
	}
}
