/*
 * Writes a fixed bool to a JSON path as the string "True" or "False" and, when bound, to a bool
 * variable. OnEnter writes once and finishes unless everyFrame is set. In that case OnUpdate
 * rewrites the value every frame, picking up any changes to value.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Sends Events based on the comparison of 2 Integers.")]
    public class JsSetBool : FsmStateAction
    {
        [RequiredField]
        public FsmBool value;

        public bool everyFrame;

        public FsmString storeJs;

        [UIHint(UIHint.Variable)]
        public FsmBool store;

        public override void Reset()
        {
            value = true;

            everyFrame = false;

            storeJs = string.Empty;

            store = new FsmBool
            {
                UseVariable = true
            };
        }

        public override void OnEnter()
        {
            DoIntCompare();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            DoIntCompare();
        }

        private void DoIntCompare()
        {
            // The local copy shadows the field, which is reached here through this.value.
            bool value = this.value.Value;

            JsonPlaymaker.SetStringFromKey( Fsm, storeJs.Value, value.ToString() );

            if (!store.IsNone)
                store.Value = value;
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
