/*
 * Compares two values read from JSON paths and writes the outcome as "True" or "False" to storeJs
 * and, when bound, to a bool variable. DoIntCompare reads both strings and compares them as
 * integers when both parse. Otherwise it hands over to DoFloatCompare, which shares the strings
 * through the str0 and str1 fields. OnEnter runs once and finishes unless everyFrame keeps
 * OnUpdate comparing every frame.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsSetBoolCompare : FsmStateAction
    {
        [RequiredField]
        public FsmString jsInteger1;
        [RequiredField]
        public FsmString jsInteger2;

        public eCompare compare;

        public bool everyFrame;

        public FsmString storeJs;


        [UIHint(UIHint.Variable)]
        public FsmBool store;

        public override void Reset()
        {
            jsInteger1 = "0";
            jsInteger2 = "0";
            compare = eCompare.Equal;

            everyFrame = false;
            storeJs = string.Empty;

            store = new FsmBool
            {
                UseVariable = true
            };

            instID = null;
        }

        /// <summary>
        /// Set to Fsm in OnEnter and used for every read and write, so OnUpdate relies on OnEnter
        /// having run. OnExit removes it from JsonPlaymaker.jsonList and clears it.
        /// </summary>
        private Fsm instID;

        public override void OnEnter()
        {
            instID = Fsm;

            DoIntCompare();

            if (!everyFrame)
                Finish();
        }

        /// <summary>
        /// Filled by DoIntCompare before DoFloatCompare reads them, so DoFloatCompare only works
        /// after that call.
        /// </summary>
        private string str0;
        private string str1;

        /// <summary>
        /// Returns false without writing anything when either string fails DMData.tryFloat, and
        /// returns true after storing the result. Equal is exact float equality.
        /// </summary>
        private bool DoFloatCompare()
        {
            float mtr1 = 0f;
            float mtr2 = 0f;
            if (!DMData.tryFloat(str0, out mtr1) ||
                !DMData.tryFloat(str1, out mtr2))
            {
                return false;
            }

            // compare...
            bool back = false;
            switch (compare)
            {
                case eCompare.Equal:
                    back    = mtr1 == mtr2;
                    break;
                case eCompare.LessThan:
                    back    = mtr1 < mtr2;
                    break;
                case eCompare.GreaterThan:
                    back    = mtr1 > mtr2;
                    break;
                case eCompare.LessEqual:
                    back    = mtr1 <= mtr2;
                    break;
                case eCompare.GreaterEqual:
                    back    = mtr1 >= mtr2;
                    break;
            }

            JsonPlaymaker.SetStringFromKey( instID, storeJs.Value, back.ToString() );

            if (!store.IsNone)
                store.Value = back;

            return true;
        }

        public override void OnUpdate()
        {
            DoIntCompare();
        }

        private void DoIntCompare()
        {
            int var1 = 0;
            int var2 = 0;
            str0 = JsonPlaymaker.GetStringFromKey(jsInteger1.Value, instID);
            str1 = JsonPlaymaker.GetStringFromKey(jsInteger2.Value, instID);

            // "3" and "5" with LessThan compare as integers and give True. "2.5" and "2" with
            // GreaterThan fail the integer parse and give True through the float path.
            if (!DMData.tryInt(str0, out var1) ||
                !DMData.tryInt(str1, out var2))
            {
                // If the float parse also fails, the integer comparison below still runs with
                // whatever values tryInt produced.
                if (DoFloatCompare())
                    return;
            }

            bool    back    = false;
            switch (compare)
            {
                case eCompare.Equal:
                    back    = var1 == var2;
                    break;
                case eCompare.LessThan:
                    back    = var1 < var2;
                    break;
                case eCompare.GreaterThan:
                    // var2 < var1 is the same test as var1 > var2; GreaterEqual below works the
                    // same way.
                    back    = var2 < var1;
                    break;
                case eCompare.LessEqual:
                    back    = var1 <= var2;
                    break;
                case eCompare.GreaterEqual:
                    back    = var2 <= var1;
                    break;
            }

            JsonPlaymaker.SetStringFromKey( instID, storeJs.Value, back.ToString() );

            if (!store.IsNone)
                store.Value = back;
        }

        public override void OnExit()
        {
            if (instID != null)
                JsonPlaymaker.jsonList.Remove(instID);
            instID = null;
        }

        public enum eCompare
        {
            Equal,
            LessThan,
            GreaterThan,
            LessEqual,
            GreaterEqual,
        }
    }
}
