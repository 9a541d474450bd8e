using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Linq;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsReplaceJs : FsmStateAction
    {
        [RequiredField]
        public FsmString jsValue;

        public FsmBool isNullNewStore;
        public FsmString storeJs;

        public bool everyFrame;

        public override void Reset()
        {
            jsValue = "/DB/";
            storeJs = "/JS/";

            isNullNewStore = false;

            everyFrame = false;
        }

        public override void OnEnter()
        {
            OnUpdate();

            if (!everyFrame)
                Finish();
        }

        /// <summary>
        /// Deep-merges the object at jsValue into the object at storeJs, overwriting keys that both
        /// have.
        /// </summary>
        public override void OnUpdate()
        {
            // from
            JSONNode from = JsonPlaymaker.GetJsonFromKey(jsValue.Value, Fsm);

            // to
            JSONNode to = JsonPlaymaker.GetJsonFromKey(storeJs.Value, Fsm);
            // With isNullNewStore set, a missing target is created as an empty object and stored
            // before the merge.
            if (to == null && isNullNewStore.Value) {
                to = new JSONClass();
                JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, to);
            }

            if (from == null || to == null)
                return;

            Replace( from.AsObject, to.AsObject );
        }

        /// <summary>
        /// Nested objects are merged key by key into the target's object under the same key (one is
        /// made where the key is missing); every other value, arrays included, and an object whose
        /// target entry is a plain value or an array, replaces the target entry outright.
        /// </summary>
        public void Replace( JSONClass from, JSONClass to ) {
            foreach( var pair in from.Dict ) {
                if( pair.Value.GetType() == typeof(JSONClass) && to[pair.Key].AsObject != null ) {
                    Replace( pair.Value.AsObject, to[pair.Key].AsObject );
                    continue;
                }
                to[pair.Key] = pair.Value;
            }
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
