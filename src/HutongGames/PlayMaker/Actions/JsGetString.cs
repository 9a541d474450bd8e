/*
 * Copies a string from one JSON path to another each time it runs. OnUpdate reads jsValue through
 * JsonPlaymaker, writes that string to the storeJs path for this FSM, and copies it into the
 * optional store variable. OnEnter runs one update and then finishes unless everyFrame keeps it
 * updating. OnExit passes this Fsm to the static JsonPlaymaker.jsonList.Remove.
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
    public class JsGetString : FsmStateAction
    {
        /// <summary>
        /// When true, the action stays active and OnUpdate repeats the copy every frame, re-reading
        /// jsValue each time.
        /// </summary>
        public bool everyFrame;

        public FsmString storeJs;
        public FsmString jsValue;

        [UIHint(UIHint.Variable)]
        public FsmString store;

        public override void Reset()
        {
            jsValue = "/DB/";
            storeJs = "/JS/";

            store = new FsmString
            {
                UseVariable = true
            };
            
            everyFrame = false;
        }


        public override void OnEnter()
        {
            OnUpdate();
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            string buff = JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm);
            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, buff);

            if (!store.IsNone)
                store.Value = buff;
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }

}
