/*
 * Animates an NGUI progress bar from one experience value to another, using a JSON level table
 * looked up through the FSM. OnEnter reads both values and the table by key, turns each value into
 * a level and a ratio within that level through Tables, and sets the bar to the starting ratio.
 * The TweenProgress on the same object then plays straight to the target ratio or, when the levels
 * differ, first up to a full bar, sending the level-up event before a second run to the target
 * ratio. The finish event is tied to the tween's completion, while the action itself finishes at
 * once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("NGUI")]
    public class NguiSlidersFromTable : FsmStateAction {
        [RequiredField]
        public UIProgressBar progress;
        /// <summary>
        /// TweenProgress found on the progress bar's object in OnEnter; the level-up callback
        /// captures it and reuses it for the second run.
        /// </summary>
        TweenProgress value;
        public UILabel label;
        public FsmString fromJs;
        public FsmString toJs;
        public FsmString tableJs;
        public FsmEvent lvUpEvent;
        public FsmEvent finishEvent;

        public override void Reset() {
            progress = null;
            label = null;
            fromJs = "/JS/";
            toJs = "/JS/";
            tableJs = "/JS/";
            lvUpEvent = null;
            finishEvent = null;
        }

        public override void OnEnter() {
            int fromExp = DMData.toInt(JsonPlaymaker.GetStringFromKey(fromJs.Value, Fsm));
            int toExp = DMData.toInt(JsonPlaymaker.GetStringFromKey(toJs.Value, Fsm));
            DMSimpleJSON.JSONClass table = (DMSimpleJSON.JSONClass)JsonPlaymaker.GetJsonFromKey(tableJs.Value, Fsm);

            int fromLv = Tables.GetLv(table, fromExp);
            int toLv = Tables.GetLv(table, toExp);
            // When the start level equals the table's entry count, the bar is shown full, the
            // finish event fires and nothing is tweened.
            if(fromLv == table.Count)
            {
                progress.value = 1;
                FinishEvent();
                Finish();
                return;
            }
            value = progress.GetComponent<TweenProgress>();
            float from = Tables.GetRemainderRatio(table, fromExp);
            float toValue = Tables.GetRemainderRatio(table, toExp);
            progress.value = from;
            SetLabel();
            // With no tween on the bar, or equal start and end values, the bar stays at the start
            // ratio and the finish event fires at once.
            if (value == null || fromExp == toExp) {
                FinishEvent();
                Finish();
                return;
            }
            if (fromLv == toLv) {
                value.from = from;
                value.to = toValue;
                // A factor of 0 restarts the single run from the start ratio.
                value.tweenFactor = 0;
                if (finishEvent != null)
                    EventDelegate.Add(value.onFinished, FinishEvent, true);
                value.PlayForward();
            } else {
                // The first run covers 0 to 1 but starts at factor from, so only the rest of the
                // bar is animated; for example, from 0.4 plays the remaining 0.6.
                value.from = 0;
                value.to = 1;
                value.tweenFactor = from;
                // The third argument true makes this callback one-shot. It sends the level-up
                // event and reuses the same tween for one more run from 0 to the target ratio with
                // no delay, then adds the finish event for that run. Only one level-up event is
                // sent, whatever the level gap.
                EventDelegate.Add(value.onFinished, delegate {
                    this.Fsm.Event(lvUpEvent);
                    value.from = 0;
                    value.to = toValue;
                    value.delay = 0f;
                    value.ResetToBeginning();
                    value.tweenFactor = 0;
                    value.PlayForward();
                    if (finishEvent != null)
                        EventDelegate.Add(value.onFinished, FinishEvent, true);
                }, true);
                value.PlayForward();
            }
            // The action ends here; the events above arrive later from the tween callbacks.
            Finish();
        }

        public override void OnUpdate() {
            SetLabel();
        }

        void SetLabel() {
            if(label == null)
            {
                return;
            }
        }

        void FinishEvent() {
            Fsm.Event(finishEvent);
        }
    }
}
