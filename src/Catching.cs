/*
 * Handles the catcher's side of a pitch. Ready arms the catch, Catch blends the catch animation
 * toward the expected ball point, and CheckFinish acts once the ball passes the catch depth. The
 * ball is attached to the catcher and the PlayMaker FSM receives "GAME / CATCH BALL", either
 * immediately or once the hitter's state is known. While that state is Empty, the component stays
 * enabled and Update keeps polling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Catching : MonoBehaviour {
    static public Catching instance;

    public List<AnimationTransformQuad> animationQuadList;
    AnimationTransformQuad curATQ;

    [HideInInspector]
    public bool IsCatching = false;
    float sendDelay;
    _Ball ball;

    void Awake() {
        instance = this;
        // Enabled only by CheckFinish while the hitter's result is still Empty.
        enabled = false;
    }

    public void SetCurATQ(GameObject catcher) {
        string type = (string)catcher.GetComponent<Catcher>().catcherJson["type"];

        // Picks the quad whose key equals the catcher's JSON type; with no match, curATQ becomes
        // null.
        curATQ = animationQuadList.Find(delegate(AnimationTransformQuad ATQ) {
            return ATQ.key == type;
        });
    }

    public void Ready() {
        sendDelay = Impact.instance.sendDelayNotSwing;
        ball = _Ball.curBall;

        GetComponentInChildren<Animator>().SetTrigger("Ready");
    }

    public void Catch(Vector3 ballCatchCoor) {
        Animator anim = GetComponentInChildren<Animator>();
        // The selected quad turns the offset from the catcher into X/Y blend values.
        Vector3 alpha = curATQ.CaclAnimationAlpha(ballCatchCoor - transform.position);

        anim.SetFloat("X", alpha.x);
        anim.SetFloat("Y", alpha.y);
        anim.SetTrigger("Catching"); 
    }

    public bool CheckFinish() {
        _BallThrow ballThrow = ball.ballThrow;
        Vector3 ballPosition = ballThrow.ballCoorPivot.position;
        Transform ballT = ballThrow.ballCoor;

        ballPosition -= transform.position;
        // Until the ball is nearer than the quad's fifth point in z, nothing happens and false is
        // returned.
        if (ballPosition.z >= curATQ.coors[4].z) {
            return false;
        }

        sendDelay -= Time.fixedDeltaTime;

        Catcher catcher = GetComponentInChildren<Catcher>();
        PlayMakerFSM fsm = this.GetComponent<PlayMakerFSM>();
        fsm.FsmVariables.FindFsmGameObject("callBallObject").Value = ballT.gameObject;

        // With no Player, or when the player is the hitter, the ball is caught straight away;
        // otherwise the hitter's result decides.
        if ((Player.instance == null) || Player.instance.athlete.athletePos == Athlete.eAthlete.hitter) {
            IsCatching = true;
            DMTransform.SetChild(catcher.pivotBall, ballT, Vector3.zero, Quaternion.identity);
            ball.SetState(_Ball.eState.throwEnd);
            fsm.SendEvent("GAME / CATCH BALL");
        }
        else if (Hitter.instance.GetState() == Hitter.eState.Empty) {
            enabled = true;
        }
        else {
            WaitHitterState();
        }

        return true;
    }

    void Update() {
        // sendDelay keeps counting down per frame while waiting, so SendNotSwing fires sooner, or
        // at once.
        sendDelay -= Time.deltaTime;

        WaitHitterState();
    }

    void WaitHitterState() {
        // Any exception is dropped before enabled is cleared, so an enabled component retries next
        // frame.
        try {
            if (DMScene.IsLoadScene) {
                return;
            }

            _BallThrow ballThrow = ball.ballThrow;
            if (!ballThrow) {
                return;
            }

            Transform ballT = ballThrow.ballCoor;
            Catcher catcher = GetComponentInChildren<Catcher>();
            PlayMakerFSM fsm = this.GetComponent<PlayMakerFSM>();
            if (!ballT || !catcher || !fsm || !ballThrow) {
                return;
            }

            switch (Hitter.instance.GetState()) {
                // Empty returns before disabling, so Update polls again. Hit only stops polling,
                // without a catch.
                case Hitter.eState.Empty:
                    return;

                case Hitter.eState.Hit:
                    break;

                case Hitter.eState.Whiff:
                    IsCatching = true;
                    DMTransform.SetChild(catcher.pivotBall, ballT, Vector3.zero, Quaternion.identity);
                    ball.SetState(_Ball.eState.throwEnd);
                    fsm.SendEvent("GAME / CATCH BALL");
                    break;

                case Hitter.eState.NotSwing: {
                    IsCatching = true;
                    DMTransform.SetChild(catcher.pivotBall, ballT, Vector3.zero, Quaternion.identity);
                    ball.SetState(_Ball.eState.throwEnd);
                    fsm.SendEvent("GAME / CATCH BALL");

                    // The notSwing event waits until the remaining delay copied from Impact has
                    // elapsed.
                    if (sendDelay <= 0) {
                        SendNotSwing();
                    }
                    else {
                        this.Invoke("SendNotSwing", sendDelay);
                    }
                    break;
                }
            }

            this.enabled = false;
        }
        catch (Exception) { }
    }

    void SendNotSwing() {
        Impact.instance.SendEvent("notSwing", null);
    }
}
