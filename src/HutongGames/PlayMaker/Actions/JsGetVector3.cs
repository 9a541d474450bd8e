/*
 * Reads the JSON node at jsValue and writes that same node to the storeJs path. It also converts
 * the node with DMData.Json2Vector3 into the optional Vector3 variable, then finishes in OnEnter.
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
    public class JsGetVector3 : FsmStateAction
    {
        [RequiredField]
        public FsmString jsValue;

        public FsmString storeJs;

        [UIHint(UIHint.Variable)]
        public FsmVector3 store;

        public override void Reset()
        {
            jsValue = "/DB/";
            storeJs = "/JS/";
            store = null;
        }

        public override void OnEnter()
        {
            JSONNode    json = JsonPlaymaker.GetJsonFromKey(jsValue.Value, Fsm);
            // When no node is found, nothing is stored and Finish is not called, so the action
            // stays active in its state.
            if (json == null)
                return;

            JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, json);
            if (!store.IsNone)
                store.Value = DMData.Json2Vector3( json );

            Finish();
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
