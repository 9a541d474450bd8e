/*
 * Converts the JSON node at jsValue to a Vector3, takes its magnitude and writes it as a string to
 * storeJs. It also copies the length into the float variable when the owner target resolves. It
 * runs once in OnEnter, and the Fsm captured there is what OnExit passes to
 * JsonPlaymaker.jsonList.Remove.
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
    public class JsGetVectorLength : FsmStateAction
    {
        [RequiredField]
        public FsmString jsValue;

        public FsmString storeJs;

        public FsmOwnerDefault storeObject;

        [UIHint(UIHint.Variable)]
        public FsmFloat store;

        /// <summary>
        /// Set only in OnEnter and cleared in OnExit and Reset, so OnExit removes an entry only
        /// after OnEnter has run.
        /// </summary>
        private Fsm instID;

        public override void Reset()
        {
            jsValue = "/DB/";
            storeJs = "/JS/";
            store = null;
            instID = null;

            storeObject = null;
        }

        public override void OnEnter()
        {
            instID = Fsm;

            // For a node holding (3, 4, 0) the length is 5.
            float length = DMData.Json2Vector3(JsonPlaymaker.GetJsonFromKey(jsValue.Value, instID)).magnitude;
            JsonPlaymaker.SetStringFromKey(instID, storeJs.Value, length.ToString());

            //set data to object.
            GameObject go = Fsm.GetOwnerDefaultTarget(storeObject);
            if (go != null && store != null)
                store.Value = length;

            Finish();
        }

        public override void OnExit()
        {
            if (instID != null)
                JsonPlaymaker.jsonList.Remove(instID);
            instID = null;
        }
    }
}
