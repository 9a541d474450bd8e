/*
 * Locates a tween on the target object by type name and tween group, then replaces its from, to,
 * delay and duration with values read from JSON keys before playing it. The from/to branch is
 * chosen by the tween's exact runtime type. Progress, sprite-fill and alpha tweens read floats;
 * position, rotation and scale tweens read Vector3 values; color tweens read a Color; any other
 * type keeps its own endpoints. On completion a one-shot callback can copy the end value to the
 * start, set IsFinish and send a named event to a chosen target. With waitFinishEvent set, the
 * action stays active and OnUpdate sends that event after completion; otherwise it finishes at the
 * end of OnEnter.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiTweenPlayEx : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to activate/deactivate.")]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        [UIHint(UIHint.Script)]
        public FsmString behaviour;
        public FsmInt tweenGroup;
        public FsmBool playReverse;
        public FsmBool setStartToCurrentValue;
        public FsmBool setEndToCurrentValue;
        public FsmBool resetToBeginning;
        public FsmString setTweenDelay;
        public FsmString fromJs;
        public FsmString toJs;
        public FsmString durationJs;
        [HasFloatSlider(0, 1)]
        public FsmFloat setFactor;
        public FsmBool setCurrentValueToStart;
        public FsmBool setEndToFrom;
        [Tooltip("Where to send the event.")]
        public FsmEventTarget endEventTarget;
        [Tooltip("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
        public FsmString endEvent;
        public FsmEvent waitFinishEvent;

        /// <summary>
        /// Set only by the onFinished callbacks added in OnEnter, and cleared at each entry.
        /// </summary>
        bool IsFinish;
        public override void Reset()
        {
            setCurrentValueToStart = false;
            setFactor = new FsmFloat { UseVariable = true };
            tweenGroup = 0;
            behaviour = null;
            gameObject = null;
            playReverse = false;
            setEndToFrom = false;
            endEventTarget = null;
            endEvent = null;
            setStartToCurrentValue = false;
            setEndToCurrentValue = false;
            resetToBeginning = true;
            fromJs = null;
            toJs = null;
            durationJs = null;
            waitFinishEvent = null;
            // Starts as None, so no delay is applied unless one is configured.
            setTweenDelay = new FsmString { UseVariable = true };
        }

        public override void OnEnter()
        {
            IsFinish = false;
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;
            UITweener tw = null;

            // First component of the named type whose tweenGroup matches.
            foreach (var item in go.GetComponents(System.Type.GetType(behaviour.Value)))
            {
                if (tweenGroup.Value != (item as UITweener).tweenGroup) continue;
                tw = (item as UITweener);
                break;
            }
            if (tw == null)
            {
                Finish();
                return;
            }

            // These run before the JSON overrides below, so a from or to read from a key replaces
            // the captured current value.
            if (setStartToCurrentValue.Value)
                tw.SetStartToCurrentValue();
            if (setEndToCurrentValue.Value)
                tw.SetEndToCurrentValue();

            System.Type twType = tw.GetType();
            // Exact type comparison: a subclass of one of these tweens matches no branch and keeps
            // its configured endpoints.
            if (twType == typeof(TweenProgress))
            {
                var t = tw as TweenProgress;
                // A key is used only when it is set and non-empty; the string found under it is
                // converted with DMData.toFloat.
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.toFloat(JsonPlaymaker.GetStringFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.toFloat(JsonPlaymaker.GetStringFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenSpritFillAmount))
            {
                var t = tw as TweenSpritFillAmount;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.toFloat(JsonPlaymaker.GetStringFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.toFloat(JsonPlaymaker.GetStringFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenAlpha))
            {
                var t = tw as TweenAlpha;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = (float)DMData.toFloat(JsonPlaymaker.GetStringFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = (float)DMData.toFloat(JsonPlaymaker.GetStringFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenPosition))
            {
                // Vector tweens read a JSON node rather than a string and convert it with
                // DMData.Json2Vector3.
                var t = tw as TweenPosition;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenRotation))
            {
                var t = tw as TweenRotation;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenScale))
            {
                var t = tw as TweenScale;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(toJs.Value, Fsm));
            }
            else if (twType == typeof(TweenColor))
            {
                // Color tweens convert the JSON node with DMData.Json2Color.
                var t = tw as TweenColor;
                if (!fromJs.IsNone && !string.IsNullOrEmpty(fromJs.Value))
                    t.from = DMData.Json2Color(JsonPlaymaker.GetJsonFromKey(fromJs.Value, Fsm));
                if (!toJs.IsNone && !string.IsNullOrEmpty(toJs.Value))
                    t.to = DMData.Json2Color(JsonPlaymaker.GetJsonFromKey(toJs.Value, Fsm));
            }
            // The delay changes only when the string under the key parses with float.TryParse; for
            // example "0.25" sets 0.25, and anything unparsable keeps the tween's own delay.
            float stw = 0;
            if (!setTweenDelay.IsNone && float.TryParse(JsonPlaymaker.GetStringFromKey(setTweenDelay.Value, Fsm), out stw))
                tw.delay = stw;
            // Duration is read as a JSON node and cast to string before conversion.
            if (!durationJs.IsNone && !string.IsNullOrEmpty(durationJs.Value))
                tw.duration = DMData.toFloat((string)JsonPlaymaker.GetJsonFromKey(durationJs.Value, Fsm));

            // The reset runs after the endpoints, delay and duration are set.
            if (resetToBeginning.Value)
                tw.ResetToBeginning();

            // A named end event takes precedence. Its callback also marks completion and sends
            // endEvent by name to endEventTarget.
            if (endEvent != null && !string.IsNullOrEmpty(endEvent.Value))
            {
                EventDelegate newTween = new EventDelegate(() =>
                {
                    if (setEndToFrom.Value)
                        tw.SetStartToCurrentValue();
                    IsFinish = true;
                    Fsm.Event(endEventTarget, endEvent.Value);
                });
                EventDelegate.Add(tw.onFinished, newTween, true);
            }
            else if (setEndToFrom.Value || waitFinishEvent != null)
            {
                // Without an end event, a callback is still needed when the start must be updated
                // or when the wait event depends on IsFinish.
                EventDelegate newTween = new EventDelegate(() => {
                    if (setEndToFrom.Value)
                        tw.SetStartToCurrentValue();
                    IsFinish = true;
                });
                EventDelegate.Add(tw.onFinished, newTween, true);
            }
            // Set after the reset so that a run can begin partway.
            if (!setFactor.IsNone)
                tw.tweenFactor = setFactor.Value;
            tw.Play(!playReverse.Value);
            if (setCurrentValueToStart.Value)
                tw.Sample(tw.tweenFactor, false);
            // With a wait event, the action stays active so OnUpdate can send it once the tween
            // callback sets IsFinish.
            if(waitFinishEvent == null)
                Finish();
        }

        public override void OnUpdate()
        {
            if (IsFinish)
            {
                Fsm.Event(waitFinishEvent);
            }
        }
    }
}
