/*
 * Defines PlayMaker actions that move values between FSM variables, scene objects and a JSON store
 * reached through JsonPlaymaker by path strings. Most actions read text with
 * JsonPlaymaker.GetStringFromKey(path, Fsm) and write with SetStringFromKey or SetJsonFromKey(Fsm,
 * path, value). The per-frame actions share one pattern: OnEnter does the work once, finishes
 * unless everyFrame is set, and OnUpdate then repeats the same work. Many actions remove their Fsm
 * from JsonPlaymaker.jsonList in OnExit. The sorting actions rebuild a JSON object or array in a
 * new order by keying entries in a SortedDictionary with computed integers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions {
    /// <summary>
    /// Writes an integer FSM value as text at the storeJs path, once on entry or every frame while
    /// everyFrame is set.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSetInt : FsmStateAction {

        [RequiredField]
        public FsmInt value;
        public FsmString storeJs;
        public bool everyFrame;

        public override void Reset() {
            value = 0;
            storeJs = "/JS/";
            everyFrame = false;
        }

        public override void OnEnter() {
            // The work runs before Finish so that a one-shot action still writes its value once.
            OnUpdate();
            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, value.ToString());
        }

        public override void OnExit() {
            // Runs when the state is left and removes this Fsm's entry from the shared
            // JsonPlaymaker.jsonList after the writes made by OnUpdate.
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }

    /// <summary>
    /// Builds a new JSON object that holds count copies of one value under consecutive numeric
    /// keys, stores it at storeJs, and finishes in the same frame.
    /// </summary>
    [ActionCategory("FB2")]
    public class JsSetKeyArray : FsmStateAction {
        [RequiredField]
        public FsmString jsArrayCount;
        [RequiredField]
        public FsmString storeJs;
        public FsmInt startArrayIndex;
        public FsmVar value;

        public override void Reset() {
            jsArrayCount = "1";
            storeJs = "/JS/";
            startArrayIndex = 0;
        }

        public override void OnEnter() {
            // The count is itself read through JsonPlaymaker from the jsArrayCount path; int.Parse
            // throws if that text is not a whole number.
            int count = int.Parse(JsonPlaymaker.GetStringFromKey(jsArrayCount.Value, Fsm));
            // UpdateValue is called before GetValue so the text comes from the variable as it
            // stands on entry.
            value.UpdateValue();
            string setValue = value.GetValue().ToString();
            JSONClass jsonClass = new JSONClass();
            int keyIndex = startArrayIndex.Value;
            // Starting at -1 with a pre-increment runs the loop exactly count times, and a count
            // of zero or less stores an empty object. For example, count 3 with startArrayIndex 2
            // gives keys "2", "3" and "4", all holding the same text.
            var tempCount = -1;
            while (++tempCount < count) {
                jsonClass[keyIndex.ToString()] = setValue;
                keyIndex++;
            }
            JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, jsonClass);

            Finish();
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }

    /// <summary>
    /// Copies the current value of a UIProgressBar into a float FSM variable, once or every frame.
    /// </summary>
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiProgressGetValue : FsmStateAction {

        [CheckForComponent(typeof(UIProgressBar))]
        [Tooltip("The GameObject on which there is a UILabel")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmFloat value;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// Cached in OnEnter so that the per-frame path does not call GetComponent again.
        /// </summary>
        UIProgressBar uiProgress;

        public override void Reset() {
            gameObject = null;
            value = 0;
        }

        public override void OnEnter() {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // A missing owner or a missing UIProgressBar logs a warning and finishes before
            // SetProgress, so uiProgress is set whenever SetProgress runs.
            if (go == null) {
                LogWarning("no gameObject");
                Finish();
                return;
            }
            uiProgress = go.GetComponent<UIProgressBar>();
            if (uiProgress == null) {
                LogWarning("no UILabel");
                Finish();
                return;
            }
            SetProgress();
            if (!everyFrame) {
                Finish();
            }
        }

        #region OnUpdate
        public override void OnUpdate() {
            SetProgress();
        }
        #endregion

        void SetProgress() {
            value.Value = uiProgress.value;
        }
    }

    /// <summary>
    /// Mirrors the action above: it pushes a float FSM value into a UIProgressBar, once or every
    /// frame.
    /// </summary>
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiProgressSetValue : FsmStateAction {

        [CheckForComponent(typeof(UIProgressBar))]
        [Tooltip("The GameObject on which there is a UILabel")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        public FsmFloat value;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// Found once in OnEnter; OnUpdate depends on that lookup having succeeded.
        /// </summary>
        UIProgressBar uiProgress;

        public override void Reset() {
            gameObject = null;
            value = 0;
        }

        public override void OnEnter() {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // As in the getter, a failed lookup finishes the action early, so the bar is never
            // written through a null reference.
            if (go == null) {
                LogWarning("no gameObject");
                Finish();
                return;
            }
            uiProgress = go.GetComponent<UIProgressBar>();
            if (uiProgress == null) {
                LogWarning("no UILabel");
                Finish();
                return;
            }
            SetProgress();
            if (!everyFrame) {
                Finish();
            }
        }

        #region OnUpdate
        public override void OnUpdate() {
            SetProgress();
        }
        #endregion

        void SetProgress() {
            uiProgress.value = value.Value;
        }
    }

    /// <summary>
    /// Builds a JSON object of "false" and "true" strings under keys counted from "0", using two
    /// counts read through JsonPlaymaker, and stores it at storeJs.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsSetBoolsFromCount : FsmStateAction {

        [RequiredField]
        public FsmString jsSetFalseCount;
        [RequiredField]
        public FsmString jsSetTrueCount;
        [RequiredField]
        public FsmString storeJs;

        public override void Reset() {
            jsSetFalseCount = "/JS/";
            jsSetTrueCount = "/JS/";
            storeJs = "/JS/";
        }


        public override void OnEnter() {
            JSONClass jsonClass = new JSONClass();
            // The first pass writes "false" under keys 0 to count-1.
            int count = JsonPlaymaker.GetStringFromKey(jsSetFalseCount.Value, Fsm).toInt();
            var tempCount = -1;
            while (++tempCount < count) {
                jsonClass[tempCount.ToString()] = "false";
            }
            // The second pass starts again at key 0, so "true" overwrites the first entries. For
            // example, a false count of 5 and a true count of 2 give "0" and "1" as "true" and "2"
            // to "4" as "false"; a true count larger than the false count simply adds more keys.
            count = JsonPlaymaker.GetStringFromKey(jsSetTrueCount.Value, Fsm).toInt();
            tempCount = -1;
            while (++tempCount < count) {
                jsonClass[tempCount.ToString()] = "true";
            }
            JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, jsonClass);

            Finish();
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }

    }


    /// <summary>
    /// Renames the given game object to the text read from the storeJs path, then finishes.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSetObjectName : FsmStateAction {

        [RequiredField]
        public FsmGameObject gameObject;
        public FsmString storeJs;

        public override void Reset() {
            gameObject = null;
            storeJs = "/JS/";
        }

        public override void OnEnter() {
            GameObject go = gameObject.Value;
            go.name = JsonPlaymaker.GetStringFromKey(storeJs.Value, Fsm);
            Finish();
        }

    }

    /// <summary>
    /// Splits a number of seconds, read as text from secondJs, into days, hours, minutes and
    /// seconds, and writes each part as text to its own path.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsTime2TimeData : FsmStateAction {
        [RequiredField]
        public FsmString secondJs;
        public FsmString storeDayJs;
        public FsmString storeHoursJs;
        public FsmString storeMinJs;
        public FsmString storeSecJs;
        /// <summary>
        /// The number of seconds in one "day" for this split, 86400 by default; it is the divisor
        /// for the day count, so it must not be zero.
        /// </summary>
        public FsmInt day2second;

        public override void Reset() {
            secondJs = "/JS/second";
            storeDayJs = null;
            storeHoursJs = null;
            storeMinJs = null;
            storeSecJs = null;
            day2second = 60 * 60 * 24;
        }

        public override void OnEnter() {
            int second = JsonPlaymaker.GetStringFromKey(secondJs.Value, Fsm).toInt();
            // Each step keeps only the remainder for the next unit. For example, 90061 seconds
            // gives 1 day and 3661 left, then 1 hour and 61 left, then 1 minute and 1 second.
            int dd = second / day2second.Value;
            second = second - dd * day2second.Value;
            int hh = second / 60 / 60;
            second -= hh * 60 * 60;
            int mm = second / 60;
            second -= mm * 60;

            // Each part goes to its own path, so the four store paths are written in the order
            // days, hours, minutes, seconds.
            JsonPlaymaker.SetStringFromKey(Fsm, storeDayJs.Value, dd.ToString());
            JsonPlaymaker.SetStringFromKey(Fsm, storeHoursJs.Value, hh.ToString());
            JsonPlaymaker.SetStringFromKey(Fsm, storeMinJs.Value, mm.ToString());
            JsonPlaymaker.SetStringFromKey(Fsm, storeSecJs.Value, second.ToString());
            Finish();
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }

    }

    /// <summary>
    /// Formats a number of seconds as hours, minutes and seconds with string.Format and writes the
    /// text to storeJs.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsTime2TimeStr : FsmStateAction {
        [RequiredField]
        public FsmString secondJs;
        public FsmString formatJs;
        public FsmString storeJs;

        public override void Reset() {
            secondJs = "/JS/second";
            formatJs = "{0:00}{1:00}{2:00}";
            storeJs = "/JS/store";
        }

        public override void OnEnter() {
            int second = JsonPlaymaker.GetStringFromKey(secondJs.Value, Fsm).toInt();
            // The format itself is read through JsonPlaymaker from the formatJs path, and its
            // placeholders 0, 1 and 2 receive hours, minutes and seconds.
            string format = JsonPlaymaker.GetStringFromKey(formatJs.Value, Fsm);
            // Hours are not capped at one day. For example, 90061 seconds gives 25 hours, 1 minute
            // and 1 second, which the default format writes as "250101".
            int hh = second / 60 / 60;
            second -= hh * 60 * 60;
            int mm = second / 60;
            second -= mm * 60;
            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, string.Format(format, hh, mm, second));
            Finish();
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }



    /// <summary>
    /// Writes a Vector3 FSM value as JSON, built by Vector3toJson, at the storeJs path, once or
    /// every frame.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSetVector : FsmStateAction {

        [RequiredField]
        public FsmVector3 value;
        public FsmString storeJs;
        public bool everyFrame;

        /// <summary>
        /// Holds the Fsm captured in OnEnter. OnExit removes it from jsonList only when it was set
        /// and then clears it, so an exit without an enter removes nothing.
        /// </summary>
        Fsm instID;

        public override void Reset() {
            value = Vector3.zero;
            storeJs = "/JS/";
            everyFrame = false;
            instID = null;
        }

        public override void OnEnter() {
            instID = Fsm;
            OnUpdate();
            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            JsonPlaymaker.SetJsonFromKey(instID, storeJs.Value, value.Value.Vector3toJson());
        }

        public override void OnExit() {
            if (instID != null) {
                JsonPlaymaker.jsonList.Remove(instID);
            }
            instID = null;
        }
    }


    /// <summary>
    /// Writes a float FSM value as text at storeJs, once or every frame, and uses the same
    /// captured-Fsm pattern as JsSetVector.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSetFloat : FsmStateAction {

        [RequiredField]
        public FsmFloat value;
        public FsmString storeJs;
        public bool everyFrame;

        Fsm instID;

        public override void Reset() {
            value = 0f;
            storeJs = "/JS/";
            everyFrame = false;
            instID = null;
        }

        public override void OnEnter() {
            instID = Fsm;
            OnUpdate();
            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            JsonPlaymaker.SetStringFromKey(instID, storeJs.Value, value.ToString());
        }

        public override void OnExit() {
            if (instID != null) {
                JsonPlaymaker.jsonList.Remove(instID);
            }
            instID = null;
        }
    }

    /// <summary>
    /// Reorders the children of the JSON object or array at nodeJs by an integer field, named by
    /// the text at keyJs, and writes the reordered node back to the same path.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSort : FsmStateAction {

        [RequiredField]
        public FsmString nodeJs;
        public FsmString keyJs;
        public enum eSort { ascending, descending }
        public eSort sort = eSort.ascending;
        /// <summary>
        /// tempT counts entries as they are keyed, and maxCount is the number of children. Together
        /// they make each sort key unique.
        /// </summary>
        int tempT;
        int maxCount;
        public override void Reset() {
            nodeJs = "/DB/user/characters";
            keyJs = "T";
            sort = eSort.ascending;
        }

        /// <summary>
        /// The key is value × child count + position. Because position stays below maxCount,
        /// different values never overlap and equal values keep their original order. For example,
        /// with 3 children holding 5, 2 and 5, the keys are 15, 7 and 17, which gives the order 2,
        /// 5 (first), 5 (third).
        /// </summary>
        public int GetAscendingKeyIndex(int index) {
            return index * maxCount + tempT++;
        }

        /// <summary>
        /// Subtracting from int.MaxValue reverses the key order, so larger values come first and
        /// entries with equal values come out in the reverse of their original order.
        /// </summary>
        public int GetDescendingKeyIndex(int index) {
            return int.MaxValue - (index * maxCount + tempT++);
        }

        public override void OnEnter() {
            // Reset on each entry so that positions start from 0 for this run.
            tempT = 0;
            JSONNode node = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm);
            maxCount = node.Count;
            string key = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
            // An exact type check: only a JSONClass takes the keyed branch, and any other node is
            // walked by numeric index.
            if (node.GetType() == typeof(JSONClass)) {
                JSONClass tempJ = new JSONClass();
                // SortedDictionary enumerates in ascending key order, and that order becomes the
                // output order.
                SortedDictionary<int, KeyValuePair<string, JSONNode>> infoList = new SortedDictionary<int, KeyValuePair<string, JSONNode>>();
                if (sort == eSort.ascending) {
                    foreach (var dic in node.AsObject.Dict) {
                        infoList[GetAscendingKeyIndex(dic.Value[key].AsInt)] = dic;
                    }
                } else {
                    foreach (var dic in node.AsObject.Dict) {
                        infoList[GetDescendingKeyIndex(dic.Value[key].AsInt)] = dic;
                    }
                }

                foreach (var dic in infoList) {
                    // Reinserting into a fresh JSONClass in sorted order keeps each child's
                    // original name.
                    tempJ[dic.Value.Key] = dic.Value.Value;
                }
                JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, tempJ);
            } else {
                JSONArray tempA = new JSONArray();
                SortedDictionary<int, JSONNode> infoList = new SortedDictionary<int, JSONNode>();

                int count = node.Count;
                if (sort == eSort.ascending) {
                    int TCount = -1;
                    while (++TCount < count) {
                        // Array children are read by position from 0 to count-1 and keyed the same
                        // way as object children.
                        infoList[GetAscendingKeyIndex(node[TCount][key].AsInt)] = node[TCount];
                    }
                } else {
                    int TCount = -1;
                    while (++TCount < count) {
                        infoList[GetDescendingKeyIndex(node[TCount][key].AsInt)] = node[TCount];
                    }
                }

                foreach (var dic in infoList) {
                    // The new array holds the same child nodes, appended in sorted key order.
                    tempA.Add(dic.Value);
                }
                JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, tempA);
            }

            Finish();

        }
    }

    /// <summary>
    /// Moves the children whose field, named by keyJs, equals the text at FirstValueJs to the front
    /// of the object or array at nodeJs. All other children follow, and both groups keep their
    /// original relative order.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsSortFirst : FsmStateAction {

        [RequiredField]
        public FsmString FirstValueJs;
        [RequiredField]
        public FsmString nodeJs;
        public FsmString keyJs;

        int tempT;
        int maxCount;
        public override void Reset() {
            FirstValueJs = string.Empty;
            nodeJs = "/DB/user/characters";
            keyJs = string.Empty;
        }

        /// <summary>
        /// Matching entries get keys 0, 1, 2 and so on, and non-matching entries get maxCount plus
        /// their position. Because the position stays below maxCount, every match sorts before
        /// every non-match. For example, with 3 children where only the second matches, the keys
        /// are 3, 1 and 5, which gives the order second, first, third.
        /// </summary>
        public int GetIndex(bool isRecv = false) {
            if (isRecv) {
                return tempT++;
            } else {
                return maxCount + tempT++;
            }
        }

        public override void OnEnter() {
            string value = JsonPlaymaker.GetStringFromKey(FirstValueJs.Value, Fsm);
            tempT = 0;
            JSONNode node = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm);
            maxCount = node.Count;
            string key = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
            if (node.GetType() == typeof(JSONClass)) {
                JSONClass tempJ = new JSONClass();
                SortedDictionary<int, KeyValuePair<string, JSONNode>> infoList = new SortedDictionary<int, KeyValuePair<string, JSONNode>>();
                foreach (var dic in node.AsObject.Dict) {
                    // The comparison is on the field's string Value, so it is an exact text match.
                    if (value == dic.Value[key].Value) {
                        infoList[GetIndex(true)] = dic;
                    } else {
                        infoList[GetIndex(false)] = dic;
                    }
                }

                foreach (var dic in infoList) {
                    tempJ[dic.Value.Key] = dic.Value.Value;
                }
                JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, tempJ);
            } else {
                JSONArray tempA = new JSONArray();
                SortedDictionary<int, JSONNode> infoList = new SortedDictionary<int, JSONNode>();

                int count = node.Count;
                int TCount = -1;
                while (++TCount < count) {
                    if (value == node[TCount][key].Value) {
                        infoList[GetIndex(true)] = node[TCount];
                    } else {
                        infoList[GetIndex(false)] = node[TCount];
                    }
                }


                foreach (var dic in infoList) {
                    tempA.Add(dic.Value);
                }
                JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, tempA);
            }

            Finish();

        }
    }


    /// <summary>
    /// Reads two strings through JsonPlaymaker, compares them as floats, ints or plain text for
    /// equality or inequality, and sends isTrue or isFalse, once or every frame.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsTest : FsmStateAction {

        public enum varType { Float, Int, String }
        public enum eCompare { Equal, NotEqual }

        [RequiredField]
        public FsmString jsValue1;
        public FsmString jsValue2;
        public varType type;
        public eCompare compare;
        public FsmEvent isTrue;
        public FsmEvent isFalse;
        public bool everyFrame;

        public override void Reset() {
            type = varType.String;
            jsValue1 = "/JS/";
            jsValue2 = "/JS/";
            compare = eCompare.Equal;
            everyFrame = false;
            isTrue = null;
            isFalse = null;
        }

        public override void OnEnter() {
            DoIntCompare();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            DoIntCompare();
        }

        void DoIntCompare() {
            // Both operands are paths resolved through JsonPlaymaker, not literal values.
            string v1 = JsonPlaymaker.GetStringFromKey(jsValue1.Value, Fsm);
            string v2 = JsonPlaymaker.GetStringFromKey(jsValue2.Value, Fsm);
            bool result = false;
            switch (type) {
                case varType.Float:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1.toFloat() == v2.toFloat();
                            break;
                        case eCompare.NotEqual:
                            result = v1.toFloat() != v2.toFloat();
                            break;
                    }
                    break;
                case varType.Int:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1.toInt() == v2.toInt();
                            break;
                        case eCompare.NotEqual:
                            result = v1.toInt() != v2.toInt();
                            break;
                    }
                    break;
                case varType.String:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1 == v2;
                            break;
                        case eCompare.NotEqual:
                            result = v1 != v2;
                            break;
                    }
                    break;
            }

            // An event is sent on every comparison, either isTrue or isFalse depending on the
            // result.
            Fsm.Event(result ? isTrue : isFalse);
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }

    }

    /// <summary>
    /// Runs the same comparison as JsTest but stores the result instead of sending an event: as
    /// text at storeJs, and optionally in a bool FSM variable.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsSetBoolTest : FsmStateAction {

        public enum varType { Float, Int, String }
        public enum eCompare { Equal, NotEqual }

        [RequiredField]
        public FsmString jsValue1;
        public FsmString jsValue2;
        public varType type;
        public eCompare compare;
        public FsmString storeJs;
        [UIHint(UIHint.Variable)]
        public FsmBool store;
        public bool everyFrame;

        public override void Reset() {
            type = varType.String;
            jsValue1 = "/JS/";
            jsValue2 = "/JS/";
            compare = eCompare.Equal;
            everyFrame = false;
            storeJs = string.Empty;
            // Defaults to a variable slot, so store counts as set only when a variable is chosen;
            // the IsNone check below skips it otherwise.
            store = new FsmBool { UseVariable = true };
        }

        public override void OnEnter() {
            DoIntCompare();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            DoIntCompare();
        }

        void DoIntCompare() {
            string v1 = JsonPlaymaker.GetStringFromKey(jsValue1.Value, Fsm);
            string v2 = JsonPlaymaker.GetStringFromKey(jsValue2.Value, Fsm);
            bool result = false;
            switch (type) {
                case varType.Float:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1.toFloat() == v2.toFloat();
                            break;
                        case eCompare.NotEqual:
                            result = v1.toFloat() != v2.toFloat();
                            break;
                    }
                    break;
                case varType.Int:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1.toInt() == v2.toInt();
                            break;
                        case eCompare.NotEqual:
                            result = v1.toInt() != v2.toInt();
                            break;
                    }
                    break;
                case varType.String:
                    switch (compare) {
                        case eCompare.Equal:
                            result = v1 == v2;
                            break;
                        case eCompare.NotEqual:
                            result = v1 != v2;
                            break;
                    }
                    break;
            }

            // bool.ToString writes "True" or "False" at storeJs.
            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, result.ToString());
            if (!store.IsNone) {
                store.Value = result;
            }
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }

    }


    /// <summary>
    /// Reads a value through JsonPlaymaker and sends the event paired with the first compare entry
    /// that matches it, once or every frame.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Sends an Event based on the value of an Integer Variable.")]
    public class JsSwitch : FsmStateAction {
        [RequiredField]
        public FsmString jsVariable;

        /// <summary>
        /// CompoundArray pairs jsCompareTo[i] with sendEvent[i] in the editor, so index i of one
        /// array belongs to index i of the other.
        /// </summary>
        [CompoundArray("Switches", "Compare", "Send Event")]
        public FsmString[] jsCompareTo;
        public FsmEvent[] sendEvent;
        public bool everyFrame;

        public override void Reset() {
            jsVariable = null;
            jsCompareTo = new FsmString[1];
            sendEvent = new FsmEvent[1];
            everyFrame = false;
        }

        public override void OnEnter() {
            DoIntSwitch();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate() {
            DoIntSwitch();
        }

        void DoIntSwitch() {
            // A jsVariable set to None makes the switch do nothing, so no event is sent.
            if (jsVariable.IsNone) {
                return;
            }

            string value = JsonPlaymaker.GetStringFromKey(jsVariable.Value, Fsm);

            for (int i = 0; i < jsCompareTo.Length; i++) {
                // Each compare entry is also a path resolved through JsonPlaymaker, not a literal.
                string compareValue = JsonPlaymaker.GetStringFromKey(jsCompareTo[i].Value, Fsm);

                // An exact text match is checked first. A numeric match is tried only when the
                // compare text parses as an int, so "07" can match "7" if toInt reads "07" as 7.
                if (value == compareValue) {
                    Fsm.Event(sendEvent[i]);
                    // Breaking after the first hit means that earlier entries win and a later
                    // duplicate is never reached.
                    break;
                }
                int tempInt;
                if (int.TryParse(compareValue, out tempInt)) {
                    if (value.toInt() == tempInt) {
                        Fsm.Event(sendEvent[i]);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns a count of seconds, stored under valueKey in a JSON object, into readable text stored
    /// under storeKey in the same object, and optionally does the same in every nested object.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsTimeCount2TimeStr : FsmStateAction {

        [RequiredField]
        public FsmString jsNode;
        public FsmString valueKey;

        public FsmString formatJs0;
        public FsmString formatJs1;
        public FsmString formatJs2;
        public FsmString formatJs3;
        public FsmString storeKey;
        public FsmBool recursive;

        /// <summary>
        /// Resolved once in OnEnter and kept in fields so that every recursive call reuses the same
        /// formats.
        /// </summary>
        string format0, format1, format2, format3;


        public override void Reset() {
            jsNode = "/DB/";
            valueKey = "timeCount";
            formatJs0 = "{0}day {1}hours {2}min {3}second";
            formatJs1 = "{0:00}:{1:00}:{2:00}";
            formatJs2 = "{0:00}:{1:00}";
            formatJs3 = "{0:00}";
            storeKey = "timeStr";
            recursive = false;
        }

        public override void OnEnter() {
            format0 = JsonPlaymaker.GetStringFromKey(formatJs0.Value, Fsm);
            format1 = JsonPlaymaker.GetStringFromKey(formatJs1.Value, Fsm);
            format2 = JsonPlaymaker.GetStringFromKey(formatJs2.Value, Fsm);
            format3 = JsonPlaymaker.GetStringFromKey(formatJs3.Value, Fsm);

            JSONClass json = JsonPlaymaker.GetJsonFromKey(jsNode.Value, Fsm).AsObject;
            TimeCount2TimeStr(json, valueKey.Value, storeKey.Value, recursive.Value);
            Finish();
        }

        /// <summary>
        /// Handles one object: it writes the text when the key is present and then, if recursive is
        /// set, descends into child objects whether or not the key was found.
        /// </summary>
        void TimeCount2TimeStr(JSONClass json, string key, string store, bool recursive) {

            if (json.ContainsKey(key)) {
                // Tick zero plus the elapsed time makes Hour, Minute and Second read the part left
                // over within the last day.
                DateTime dt = new DateTime(TimeSpan.FromSeconds(json[key].AsInt).Ticks);
                // The whole days elapsed; dt's hour, minute and second are the rest of the day.
                // 90061 seconds gives 1 day, 1 hour, 1 minute, 1 second.
                long days = dt.Ticks / TimeSpan.TicksPerDay;
                // The largest non-zero unit chooses the format. For example, 3725 seconds uses
                // format1 and gives "01:02:05", 65 seconds uses format2 and gives "01:05", and 9
                // seconds uses format3 and gives "09".
                if (days > 0) {
                    json[store] = string.Format(format0, days, dt.Hour, dt.Minute, dt.Second);
                } else if (dt.Hour > 0) {
                    json[store] = string.Format(format1, dt.Hour, dt.Minute, dt.Second);
                } else if (dt.Minute > 0) {
                    json[store] = string.Format(format2, dt.Minute, dt.Second);
                } else {
                    json[store] = string.Format(format3, dt.Second);
                }
            }
            // Without recursive set, only the top object is converted.
            if (!recursive) {
                return;
            }

            foreach (JSONNode child in json.Childs) {
                // Only JSONClass children are visited. Arrays and plain values are skipped, so
                // objects held inside arrays are not reached.
                if (child.GetType() == typeof(JSONClass)) {
                    TimeCount2TimeStr(child.AsObject, key, store, recursive);
                }
            }
        }

        public override void OnExit() {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }


    /// <summary>
    /// Sets a named string variable in another FSM to text read through JsonPlaymaker from the
    /// jsSetValue path, once or every frame.
    /// </summary>
    [ActionCategory("FB2")]
    [Tooltip("Set the value of a String Variable in another FSM.")]
    public class JsSetFsmString : FsmStateAction {
        [RequiredField]
        [Tooltip("The GameObject that owns the FSM.")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.FsmName)]
        [Tooltip("Optional name of FSM on Game Object.")]
        public FsmString fsmName;

        [RequiredField]
        [UIHint(UIHint.FsmString)]
        [Tooltip("The name of the FSM variable.")]
        public FsmString variableName;

        [Tooltip("Set the value of the variable.")]
        public FsmString jsSetValue;

        [Tooltip("Repeat every frame. Useful if the value is changing.")]
        public bool everyFrame;

        /// <summary>
        /// Caches the FSM lookup; it is repeated only when the target game object differs from the
        /// one used last time.
        /// </summary>
        GameObject goLastFrame;
        PlayMakerFSM fsm;

        public override void Reset() {
            gameObject = null;
            fsmName = string.Empty;
            jsSetValue = null;
        }

        public override void OnEnter() {

            DoSetFsmString();

            if (!everyFrame) {
                Finish();
            }
        }

        void DoSetFsmString() {
            // With no jsSetValue field there is nothing to read, so the action does nothing.
            if (jsSetValue == null) {
                return;
            }

            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) {
                return;
            }

            if (go != goLastFrame) {
                goLastFrame = go;
                // Finds the FSM on the object by fsmName through ActionHelpers.GetGameObjectFsm
                // and keeps it for the following frames.
                fsm = ActionHelpers.GetGameObjectFsm(go, fsmName.Value);
            }

            if (fsm == null) {
                LogWarning("Could not find FSM: " + fsmName.Value);
                return;
            }

            // The variable is looked up by name each time, and a missing variable logs a warning
            // instead of writing anything.
            var fsmString = fsm.FsmVariables.GetFsmString(variableName.Value);
            if (fsmString != null) {
                // The value written is the text found at the jsSetValue path, not the path itself.
                fsmString.Value = JsonPlaymaker.GetStringFromKey(jsSetValue.Value, Fsm);
            } else {
                LogWarning("Could not find variable: " + variableName.Value);
            }
        }

        public override void OnUpdate() {
            DoSetFsmString();
        }
    }
}
