/*
 * Turns a reward key and count into a display object with title, texture, sprite, card and type
 * fields, and stores it. Key2Bonus first looks the key up as a JSON path. A node with "grade"
 * becomes a card built by FB2ID2CardDisplay.Key2Card from table data alone. A node without "grade"
 * becomes a titled icon. A key that resolves to nothing is used as an entry name in the "str"
 * table and as a sprite name. FB2KeyList2BonusDisplays calls Key2Bonus for each entry of a list.
 */
using System.Linq;
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    public class FB2Key2BonusDisplay : FsmStateAction
    {
        public FsmString valueJs;
        public FsmString cardFormat;
        public FsmString titleFormat;
        public FsmString storeJs;
        public override void Reset()
        {
            valueJs = "/JS/bonus";
            storeJs = "/JS/display";
            cardFormat = "Name:{0} +{1}Count";
            titleFormat = "Name:{0} +{1}Count";
        }

        public override void OnEnter()
        {
            JSONNode node = JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm);
            // The node at valueJs must carry "key" and "count" fields.
            JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, Key2Bonus(cardFormat.Value, titleFormat.Value,
                node["key"].Value, node["count"].AsInt));
            Finish();
        }

        //汎用
        public static JSONNode Key2Bonus(string cardFormat, string titleFormat, string key, int count)
        {
            JSONClass val = new JSONClass();
            // The lookup is made with no Fsm passed.
            JSONNode jsonNode = JsonPlaymaker.GetJsonFromKey(key, null);
            if (jsonNode != null)
            {
                if (!jsonNode.AsObject.ContainsKey("grade"))
                {
                    val["title"] = string.Format(titleFormat, jsonNode["name"].Value, count);
                    val["texture"] = jsonNode["icon"].Value;
                    val["card"] = "false";
                }
                else
                {
                    val["title"] = string.Format(cardFormat, jsonNode["name"].Value, count);
                    val["texture"] = "false";
                    // With src null, the card holds only table fields, plus lv raised by one if
                    // present and stars from the grade.
                    JSONClass asObject = FB2ID2CardDisplay.Key2Card(null, (JSONClass)jsonNode, true).AsObject;
                    if (!asObject.AsObject.ContainsKey("table"))
                    {
                        // Takes the segment before the last '/', e.g. key "x/bats/7" gives table
                        // "bats".
                        string text = key.Substring(0, key.LastIndexOf('/'));
                        asObject["table"] = text.Substring(text.LastIndexOf('/') + 1);
                    }

                    val["card"] = asObject;
                }

                val["sprite"] = "false";
                // Keys containing "/DB/item" are typed "data"; every other resolved key is typed
                // "card".
                val["type"] = key.Contains("/DB/item") ? "data" : "card";
            }
            else
            {
                val["title"] = string.Format(titleFormat, Tables.rootJson["str"][key].Value, count);
                val["sprite"] = key;
                val["texture"] = "false";
                val["card"] = "false";
                // Fields that do not apply are set to the string "false".
                val["type"] = key == "message" ? "message" : "data";
            }

            return val;
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
