/*
 * Plays the opponent's side of a match locally. Incoming peer messages are decrypted in RecvJson
 * and routed by their method name to the pp handlers here. Those handlers answer by feeding new
 * messages to DMGooglePlay.GooRecvP2P as if the opponent had sent them. When the opponent pitches,
 * ppReadyPlayer waits for its ready animation and later calls SendPitching, which picks a skill
 * and a target inside the strike zone. When the opponent bats, ppPitching starts the Hitting
 * coroutine, which waits for the user's throw, decides on a swing and reports the result.
 */
using DMSimpleJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AiP2P : MonoBehaviour
{
    public static AiP2P instance;

    void Awake()
    {
        instance = this;
    }

    public void RecvJson(JSONNode json)
    {
        // The p2p field arrives encrypted and is replaced in place, so the handler receives the
        // whole message with a readable p2p part.
        json["p2p"] = DMGooglePlay.p2pDecryption(json["p2p"]);
        #pragma warning disable 618
        // Calls every method named by p2p.method (for example ppPitching) on this GameObject's
        // components, passing the message; DontRequireReceiver keeps an unknown name from raising
        // an error.
        SendMessage((string)json["p2p"]["method"], json, SendMessageOptions.DontRequireReceiver);
        #pragma warning restore 618
    }
    /// <summary>
    /// Sender code placed in every message built here through DMGoogleP2P.MakeData; nothing in this
    /// class changes it.
    /// </summary>
    string lastCode = "Player";
    public void SendPitching()
    {
        PlayerData otherPlay = PlayerData.enemy;
        JSONClass pitching = otherPlay.GetSkills();
        JSONNode send = JSONNode.Parse(DMGoogleP2P.MakeData(lastCode, "ppPitching"));
        // Keys are drawn by random index until one names a pitching skill in Tables, so
        // non-pitching skills of the character are never sent.
        DMRandomArray ary = new DMRandomArray(0, pitching.Count);
        string skillName = pitching.GetKey(ary.GetValue());
        while (Tables.instance.GetSkill(skillName, Tables.eSkillType.pitching) == null) {
            skillName = pitching.GetKey(ary.GetValue());
        }
        // A non-empty specialSkill replaces the drawn skill, though the draw still runs first.
        if (!string.IsNullOrEmpty(specialSkill)) {
            skillName = specialSkill;
        }
        send["skillName"] = skillName;
        // GetSkill caps at 98, so the weight stays below 1, about 0.99 at most.
        send["skillWeight"].AsFloat = otherPlay.GetSkill(skillName) / 99.0f;
        float ballSizeHalf = otherPlay.GetStat(PlayerData.eStat.pitch, "diameter") * 0.5f;

        // Shrinks the zone by the ball radius so the ball centre stays inside it: a zone 1.0 wide
        // with a 0.2 ball gives an x half of 0.5 - 0.1 = 0.4.
        Vector2 strikeHalf = StrikeZone.instance.strikeZone * 0.5f;
        strikeHalf.x -= ballSizeHalf;
        strikeHalf.y -= ballSizeHalf;
        Vector2 strikePoint = DMData.toVector2(StrikeZone.instance.transform.position);
        // A random offset is clamped to the shrunken rectangle, then a second random offset sized
        // by the ball radius is added.
        strikePoint += DMPhysics.LimitRect(DMPhysics.RandomVector2(0.5f), strikeHalf);
        strikePoint += DMPhysics.RandomVector2(ballSizeHalf);
        send["position"] = DMData.Vector3toJson(strikePoint);
        DMGooglePlay.instance.GooRecvP2P(send);
    }
    public void ppInitPlayer(JSONNode json)
    {
        DMGooglePlay.instance.GooRecvP2P(json["p2p"]);
    }
    public void ppReadyPlayer(JSONNode json)
    {
        Tables.rootJson["game"]["isAI"] = "true";
        Athlete enemy = Player.instance.enemy;
        if (enemy.athletePos == Athlete.eAthlete.pitcher) {
            enemy.WaitToAnim(enemy.readyHash, () => {
                DMGooglePlay.instance.GooRecvP2P(json["p2p"]);
                // Invoke finds the method by its name string, so renaming SendPitching means
                // changing this string too.
                Invoke("SendPitching", 1.0f);
            });
            // Sent from here rather than from the animation callback.
            DMGooglePlay.instance.GooRecvP2P(JSONNode.Parse(DMGoogleP2P.MakeData(lastCode, "ppStartTimer")));
        } else {
            enemy.WaitToAnim(enemy.idleHash, () => {
                DMGooglePlay.instance.GooRecvP2P(json["p2p"]);
            });
        }
    }
    /// <summary>
    /// Subtracts each frame's deltaTime and calls callback on the first frame the remainder is zero
    /// or less.
    /// </summary>
    IEnumerator WaitTime(float fWait, DMDelagate.Callback callback)
    {
        while (fWait > 0) {
            yield return null;
            fWait -= Time.deltaTime;
        }
        callback();
    }
    public void ppBatting(JSONNode json)
    {
    }
    /// <summary>
    /// When set, SendPitching sends this name instead of the drawn skill, without checking it
    /// against the pitching table.
    /// </summary>
    public string specialSkill;
    public void ppPitching(JSONNode json)
    {
        Tables.rootJson["game"]["isAI"] = "true";
        StartCoroutine(Hitting());
    }
    public void ppJudgment(JSONNode json)
    {
    }
    IEnumerator Hitting()
    {
        Pitching pitching = Player.instance.GetComponent<Pitching>();
        while (pitching.ball == null || pitching.ball.ballThrow == null) {
            yield return null;
        }
        _BallThrow throwBall = pitching.ball.ballThrow;
        while (!throwBall.IsThrowActive) {
            yield return null;
        }
        // Random.Range(0, 100) returns 0..99, so with HitRole at 100 the miss branch never runs
        // and yRatio stays within ±0.7 with a swing. A lower HitRole would push yRatio outward by
        // 1 (0.4 becomes 1.4) and swing only SwingRole percent of the time.
        int HitRole = 100, SwingRole = 30;
        
        float yRatio = Random.Range(-0.7f, 0.7f);
        bool IsSwing = true;
        if (Random.Range(0, 100) >= HitRole) {
            yRatio += yRatio < 0 ? -1 : 1;
            IsSwing = Random.Range(0, 100) < SwingRole;
        }
        PlayerData play = PlayerData.enemy;
        JSONNode send = JSONNode.Parse(DMGoogleP2P.MakeData(lastCode, "ppBatting"));
        if (IsSwing) {
            TouchArea.instance.BatToTarget(throwBall, play.GetStat(PlayerData.eStat.impact, "diameter") * 0.5f);

            float battingSpeed = play.GetStat(PlayerData.eStat.impact, "speed");
            float impactTime = Batting.instance.GetBattingImpactTime(battingSpeed);
            CapsuleCollider batCapsule = TouchArea.instance.batTM.GetComponentInChildren<CapsuleCollider>();
            bool IsEnd = false;
            // Each fixed step predicts the ball position impactTime ahead. The loop stops once the
            // strike-zone ratio for that position drops to yRatio or below, so yRatio sets the
            // swing timing. It also stops when the throw is gone.
            while (true) {
                _BallThrow ballThrow = pitching.ball.ballThrow;
                if (ballThrow == null) {
                    break;
                }
                ballThrow.StartCoroutine(ballThrow.CaclImpactBallPosition(impactTime, (Vector3 BallCoor) => {
                    float ratio = StrikeZone.instance.GetRatioFromDistance(BallCoor.z);
                    if (ratio <= yRatio) {
                        IsEnd = true;
                    }
                }));
                
                if (IsEnd) {
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
            // The state and swing data reported by HitCheck are written into the ppBatting message
            // and fed back as the opponent's batting.
            Batting.HitCheck(pitching.ball, impactTime, battingSpeed, batCapsule, (Hitter.eState STATE, object SWING) => {
                Hitter.Swing swing = (Hitter.Swing)SWING;
                switch (STATE) {
                    case Hitter.eState.Empty:
                        Debug.LogError("Invalide");
                        break;
                    case Hitter.eState.Whiff:
                        break;
                    case Hitter.eState.Hit:
                        break;
                }
                send["state"].AsInt = (int)STATE;
                swing.Write(send);
                DMGooglePlay.instance.GooRecvP2P(send);
            });
        } else {
            // No swing: an empty Swing is sent with the Whiff state.
            Hitter.Swing swing = new Hitter.Swing();
            send["state"].AsInt = (int)Hitter.eState.Whiff;
            swing.Write(send);
            DMGooglePlay.instance.GooRecvP2P(send);
        }
    }
}
