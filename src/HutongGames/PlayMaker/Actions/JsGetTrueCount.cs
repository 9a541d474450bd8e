/*
 * Counts how many children of the JSON node at jsValue read as true through AsBool. It writes that
 * count as a decimal string to storeJs and, when store is bound, to the int variable. All of this
 * happens once in OnEnter, which then finishes.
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
    public class JsGetTrueCount : FsmStateAction
    {
        [RequiredField]
        public FsmString jsValue;

        public FsmString storeJs;

        [UIHint(UIHint.Variable)]
        public FsmInt store;

        public override void Reset()
        {
            jsValue = "/DB/";
            storeJs = "/JS/";

            store = new FsmInt
            {
                UseVariable = true
            };
        }

        public override void OnEnter()
        {
            int count = 0;
            JSONNode json = JsonPlaymaker.GetJsonFromKey(jsValue.Value, Fsm);
            // For example, children true, false, true give a count of 2, which is stored as "2".
            foreach (JSONNode node in json.Childs)
            {
                if (node.AsBool)
                    count++;
            }

            JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, count.ToString());
            if (!store.IsNone)
                store.Value = count;

            Finish();
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
