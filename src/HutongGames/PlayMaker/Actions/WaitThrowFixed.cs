/*
 * A PlayMaker action that waits for the current ball to reach a chosen throw or flight state, then
 * sets the global time scale and sends finishEvent. Each update polls the ball for the state named
 * by state[0]. If that state has not been reached, CheckState is registered once as a callback, on
 * the ball or, with no ball, on an active BallTrail. CheckState fires at most once per entry.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Time)]
    [Tooltip("Delays a State from finishing by the specified time. NOTE: Other actions continue, but FINISHED can't happen before Time.")]
    public class WaitThrowFixed : FsmStateAction
    {
        /// <summary>
        /// Only state[0] picks what OnUpdate polls, but CheckState accepts a callback result that
        /// matches any element.
        /// </summary>
        public int[] state;


        [RequiredField]
        public FsmEvent finishEvent;

        public FsmEvent nullEvent;

        public FsmFloat timeScale;

        /// <summary>
        /// Set after finishEvent is sent, so later polls and callbacks do nothing.
        /// </summary>
        bool IsCall;
        /// <summary>
        /// Set once CheckState is subscribed, so the += runs only once per entry.
        /// </summary>
        bool IsAdd;

        public override void Reset()
        {
            state = new int[1];
            state[0] = (int)(_Ball.eState.throwStart);
            finishEvent = null;
            nullEvent = null;
            timeScale = 1;
        }

        public override void OnEnter()
        {
            // Both flags are cleared on every entry so the action can fire and subscribe again.
            IsCall = false;
            IsAdd = false;

            // Polls at once so a state already reached on entry finishes in the same frame.
            OnUpdate();
        }

        public override void OnUpdate()
        {
            switch (state[0])
            {
                case (int)(_Ball.eState.throwStart):
                    // 投球開始を取得
                    if (_Ball.curBall != null &&
                        _Ball.curBall.ballThrow &&
                        _Ball.curBall.ballThrow.IsThrowActive)
                    {
                        CheckState(_Ball.curBall, _Ball.eState.throwStart);
                        return;
                    }
                    break;
                // Throw end counts as reached while a catch is in progress, even with no current
                // ball, or when the ball's throw component is missing or inactive.
                case (int)(_Ball.eState.throwEnd):

                    // 投球終了を取得
                    if (Catching.instance.IsCatching)
                    {
                        CheckState(_Ball.curBall, _Ball.eState.throwEnd);
                        return;
                    }

                    // 投球終了を取得
                    if (_Ball.curBall != null)
                    {
                        if (_Ball.curBall.ballThrow == null || !_Ball.curBall.ballThrow.IsThrowActive)
                        {
                            CheckState(_Ball.curBall, _Ball.eState.throwEnd);
                            return;
                        }
                    }
                    break;
                case (int)(_Ball.eState.hitLandFirst):
                    if (_Ball.curBall != null)
                    {
                        if (_Ball.curBall.ballFlyObj.IsHitFirst)
                        {
                            CheckState(_Ball.curBall, _Ball.eState.hitLandFirst);
                            return;
                        }

                    }
                    break;

                case (int)(_Ball.eState.flyFalldownFirst):
                    if (_Ball.curBall != null)
                    {
                        if (_Ball.curBall.ballFlyObj.IsFalldown)
                        {
                            CheckState(_Ball.curBall, _Ball.eState.flyFalldownFirst);
                            return;
                        }
                    }
                    break;
                case (int)(_Ball.eState.flyEnd):
                    if (_Ball.curBall != null)
                    {
                        if (_Ball.curBall.ballFlyObj.IsFlyEnd)
                        {
                            CheckState(_Ball.curBall, _Ball.eState.flyEnd);
                            return;
                        }
                    }
                    break;
            }

            /////////////////////////////////// Update 更新！

            if (_Ball.curBall == null)
            {
                // Execution continues after this event, so the subscription fallback below still
                // runs.
                Fsm.Event(nullEvent);
            }

            // 以下は呼び出すように欠けておく
            if (IsAdd)
            {
                return;
            }

            if (_Ball.curBall != null)
            {
                _Ball.curBall.callbackState += this.CheckState;
            }
            else
            {
                // With no ball and no active trail, IsAdd stays false and subscription is retried
                // on the next update.
                if (BallTrail.instance.IsActiveTrail)
                {
                    BallTrail.instance.callbackState += this.CheckState;
                }
                else
                {
                    return;
                }
            }

            IsAdd = true;
        }

        /// <summary>
        /// Called both by the polling in OnUpdate and as a state callback from the ball or trail.
        /// </summary>
        public void CheckState(_Ball ball, _Ball.eState result)
        {
            if (IsCall)
            {
                return;
            }

            foreach (int s in state)
            {
                if (result == (_Ball.eState)(s))
                {
                    IsCall = true;
                    Time.timeScale = timeScale.Value;
                    // Physics steps are scaled along with time, e.g. a timeScale of 0.5 gives
                    // 0.017 × 0.5 = 0.0085 s.
                    Time.fixedDeltaTime = 0.017f * timeScale.Value;
                    Fsm.Event(finishEvent);
                    // Stops at the first match so finishEvent is sent only once.
                    break;
                }
            }
        }
    }
}
