/*
 * Picks a random float between two bounds read through JsonPlaymaker and writes it as a string to
 * storeJs, once in OnEnter.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsRandomFloat : FsmStateAction
    {
        [RequiredField]
        public FsmString minJs;
        public FsmString maxJs;

        public FsmString storeJs;
        
        public override void Reset()
        {
            minJs = "0";
            maxJs = "1";
            storeJs = "/JS/";
        }

        public override void OnEnter()
        {
            // float.Parse throws a FormatException if a resolved bound is not a number, and the
            // store and Finish are then skipped.
            float min   = float.Parse(JsonPlaymaker.GetStringFromKey(minJs.Value, Fsm));
            float max   = float.Parse(JsonPlaymaker.GetStringFromKey(maxJs.Value, Fsm));
            // Unity's float Random.Range includes both ends, so with bounds 0 and 1 the result
            // lies in [0, 1].
            float buff  = UnityEngine.Random.Range(min, max);
            JsonPlaymaker.SetStringFromKey( Fsm, storeJs.Value, buff.ToString() );

            Finish();
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
