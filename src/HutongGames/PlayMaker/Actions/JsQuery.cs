/*
 * Filters a JSON array or object by comparing values against a reference value and writes the
 * matches as a new JSON node to storeArrayJs. The reference value and the member key are read from
 * their own paths. Both sides are turned into objects by DMData.String2Object before
 * DMData.Compare applies the chosen comparison. OnEnter runs one update and finishes unless
 * everyFrame keeps it filtering every frame.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    public class JsQuery : FsmStateAction
    {
        [RequiredField]
        public FsmString jsNode;

        public DMData.eCompare compare;

        public FsmString keyJs;

        public FsmString valueJs;

        public FsmString storeArrayJs;

        public bool everyFrame;

        public override void Reset()
        {
            jsNode = "/DB/";
            compare = DMData.eCompare.Equal;
            keyJs = "/JS/";
            valueJs = "/JS/";
            storeArrayJs = "/JS/";
            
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
            JSONNode node = JsonPlaymaker.GetJsonFromKey(jsNode.Value, Fsm);
            string key = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
            object value = DMData.String2Object(JsonPlaymaker.GetStringFromKey(valueJs.Value, Fsm));

            // Any node that is not an array goes through AsObject; a missing node or a plain value
            // has nothing to match, so it is taken as an empty object and the result is empty.
            if (!(node is JSONArray) && !(node is JSONClass))
                node = new JSONClass();
            if (node.GetType() == typeof(JSONArray))
            {
                int count = node.Count;
                JSONArray json = new JSONArray();

                for (int i = -1; ++i < count; )
                {
                    // Compares each element's member named by key. Elements that pass are added in
                    // their original order, and the array is stored even when it is empty.
                    object obj = DMData.String2Object(node[i][key].Value);
                    if (DMData.Compare(obj, value, compare) == false)
                        continue;

                    json.Add(node[i]);
                }

                JsonPlaymaker.SetJsonFromKey(Fsm, storeArrayJs.Value, json);
            }
            else
            {
                JSONClass json = new JSONClass();

                // For an object the key is not used: each member's own value is compared, and
                // passing members are kept under their original names.
                foreach (var sub in node.AsObject.Dict)
                {
                    object obj = DMData.String2Object(sub.Value.Value);
                    if (DMData.Compare(obj, value, compare) == false)
                        continue;

                    json[sub.Key] = sub.Value;
                }

                JsonPlaymaker.SetJsonFromKey(Fsm, storeArrayJs.Value, json);
            }
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
