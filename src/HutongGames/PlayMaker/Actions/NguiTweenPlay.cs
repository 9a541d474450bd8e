/*
 * Finds a tween on the target object by type name and tween group, prepares it, and plays it
 * forward or in reverse. The type comes from the behaviour string through System.Type.GetType, and
 * the first component of that type with a matching tweenGroup is used. When the action must wait
 * or copy the end value back to the start, a one-shot onFinished callback sets IsFinish, and
 * OnUpdate then sends waitFinishEvent and/or finishes. Otherwise the action finishes in OnEnter
 * right after starting the tween.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiTweenPlay : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to activate/deactivate.")]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        [UIHint(UIHint.Script)]
        public FsmString behaviour;
        public FsmInt tweenGroup;
        public FsmBool playReverse;
        public FsmBool resetToBeginning;
        [HasFloatSlider(0, 1)]
        public FsmFloat setFactor;
        public FsmBool setCurrentValueToStart;
        public FsmBool setEndToFrom;
        public FsmBool waitFinish;
        public FsmEvent waitFinishEvent;

        /// <summary>
        /// Set by the tween's onFinished callback and read in OnUpdate; cleared in OnEnter so that
        /// an earlier run's completion is not reused.
        /// </summary>
        bool IsFinish;
        public override void Reset()
        {
            tweenGroup = 0;
            setCurrentValueToStart = false;
            // UseVariable with no variable leaves setFactor as None, so by default the tween keeps
            // its own factor.
            setFactor = new FsmFloat { UseVariable = true };
            behaviour = null;
            gameObject = null;
            playReverse = false;
            resetToBeginning = true;
            setEndToFrom = false;
            waitFinishEvent = null;
            waitFinish = false;
        }

        public override void OnEnter()
        {
            IsFinish = false;
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // With no target object or no matching tween the action finishes without waiting.
            if (go == null)
            {
                Finish();
                return;
            }
            UITweener tw = null;

            foreach (var item in go.GetComponents(System.Type.GetType(behaviour.Value)))
            {
                // Only the first component whose tweenGroup equals tweenGroup is taken; components
                // in other groups are skipped.
                if (tweenGroup.Value != (item as UITweener).tweenGroup) continue;
                tw = (item as UITweener);
                break;
            }
            if (tw == null)
            {
                Finish();
                return;
            }

            if (resetToBeginning.Value)
                tw.ResetToBeginning();

            // A callback is added only when something must happen at completion: copying the end
            // value to the start, or signalling a wait.
            if (setEndToFrom.Value || waitFinishEvent != null || waitFinish.Value)
            {
                EventDelegate newTween = new EventDelegate(() => {
                    if (setEndToFrom.Value)
                        tw.SetStartToCurrentValue();
                    IsFinish = true;
                });
                EventDelegate.Add(tw.onFinished, newTween, true);
            }
            // The factor is set after the reset so that a run can begin partway; for example, 0.5
            // starts at the middle.
            if(!setFactor.IsNone)
                tw.tweenFactor = setFactor.Value;
            tw.Play(!playReverse.Value);
            // Sample applies the value at the current factor at once, before the tween's own
            // updates.
            if (setCurrentValueToStart.Value)
                tw.Sample(tw.tweenFactor, false);
            // Finishes only when neither wait option is set; otherwise OnUpdate ends or signals
            // after completion.
            if(!waitFinish.Value && waitFinishEvent == null)
                Finish();
        }

        public override void OnUpdate()
        {
            if (IsFinish)
            {
                // The event and the finish are independent, so either or both may apply.
                if (waitFinishEvent != null)
                    Fsm.Event(waitFinishEvent);
                if (waitFinish.Value)
                    Finish();
            }
        }
    }
}
