/*
 * Counts the true entries of a JSON array and compares that count with a target read from another
 * path. It writes "True" or "False" flags for success and failure and, optionally, a progress text
 * built from a format string. All of this happens once in OnEnter, which then finishes.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsProgressFromArray : FsmStateAction
    {
        [RequiredField]
        public FsmString    jsBoolArray;
        [RequiredField]
        public FsmString    jsCount;
        public FsmString    storeSucessedJs;
        public FsmString    storeFailedJs;
        /// <summary>
        /// When true, the progress text is written only while the target is not reached; when
        /// false, it is written every time.
        /// </summary>
        public bool         storeProgressIsFailed;
        public FsmString    storeProgressFormatJs;
        public FsmString    storeProgressJs;

        public override void Reset()
        {
            jsBoolArray             = "/DB/user/episode/0";
            jsCount                 = "/JS/count";
            storeSucessedJs         = "/JS/complete";
            storeFailedJs           = "/JS/progress";
            storeProgressIsFailed   = true;
            storeProgressFormatJs   = "{0}/{1}";
            storeProgressJs         = "/JS/text";
        }

        public override void OnEnter()
        {
            int     var     = 0;
            JSONNode    countNode   = JsonPlaymaker.GetJsonFromKey( jsCount.Value, Fsm );
            // A missing count node counts as a target of 0, as a missing array counts as empty.
            int     count   = countNode == null ? 0 : countNode.AsInt;

            JSONArray   array       = JsonPlaymaker.GetJsonFromKey( jsBoolArray.Value, Fsm ) as JSONArray;
            int         arrayCount  = array == null ? 0 : array.Count;
            // Visits indices 0 through arrayCount - 1; with no array the loop does not run.
            for( int i = -1 ; ++i < arrayCount ; ) {
                if( array[i].AsBool )
                    var++;
            }

            // Success means at least count entries are true; [true, false, true] with count 2
            // gives var 2, so the success path gets "True" and the failure path gets "False".
            bool        sucessed        = var >= count;
            JsonPlaymaker.SetStringFromKey( Fsm, storeSucessedJs.Value, sucessed.ToString() );
            JsonPlaymaker.SetStringFromKey( Fsm, storeFailedJs.Value, (!sucessed).ToString() );
            if( !storeProgressIsFailed || !sucessed ) {
                // The format is resolved through GetStringFromKey and then filled with the true
                // count and the target; with "{0}/{1}" and the numbers above, the text is "2/2".
                string  buff        = JsonPlaymaker.GetStringFromKey( storeProgressFormatJs.Value, Fsm );
                JsonPlaymaker.SetStringFromKey( Fsm, storeProgressJs.Value, string.Format( buff, var, count ) );
            }

            Finish();
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
