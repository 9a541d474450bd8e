/*
 * Enriches each entry under valueJs in place: every entry's "key" and "count" go through
 * FB2Key2BonusDisplay.Key2Bonus, and the returned fields are copied onto that same entry, so
 * nothing is written to a separate store. The field named by storeTitleKey is then filled from
 * "title" only when it is empty.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    public class FB2KeyList2BonusDisplays : FsmStateAction
    {
        public FsmString valueJs;
        public FsmString cardFormat;
        public FsmString titleFormat;
        public FsmString storeTitleKey;

        public override void Reset()
        {
            valueJs = "/JS/bonus/key";
            cardFormat = "{0} +{1}";
            titleFormat = "{0} +{1}";
            storeTitleKey = "text";
        }

        public override void OnEnter()
        {
            JSONNode bonusKeys = JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm);
            string key = storeTitleKey.Value;
            // Both formats go through GetStringFromKey before use, whereas FB2Key2BonusDisplay
            // passes its formats straight through.
            string valueFormat = JsonPlaymaker.GetStringFromKey(cardFormat.Value, Fsm);
            string valueFormat2 = JsonPlaymaker.GetStringFromKey(titleFormat.Value, Fsm);
            foreach (JSONNode item in bonusKeys.Childs)
            {
                foreach (KeyValuePair<string, JSONNode> item2 in FB2Key2BonusDisplay.Key2Bonus(valueFormat,
                             valueFormat2, item["key"].Value, item["count"].AsInt).AsObject.Dict)
                {
                    // Result fields overwrite any existing fields of the same name on the entry.
                    item[item2.Key] = item2.Value;
                }

                // A title already present under storeTitleKey is kept; only an empty one is
                // replaced.
                if (string.IsNullOrEmpty(item[key].Value))
                {
                    item[key] = new JSONData(item["title"].Value);
                }
            }

            Finish();
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
