/*
 * Wraps one player's saved JSON (characters, bats, catchers and the chosen athlete and catcher)
 * and combines it with Tables to produce match values. UpdateData must run after data changes. It
 * caches the chosen bat and catcher nodes and swaps any id missing from the tables for a default.
 * GetStat and LoadCharacter depend on those cached nodes. Character and catcher GameObjects load
 * lazily and are destroyed when replaced.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

public class PlayerData
{
    public JSONNode data;
    public JSONClass batData, catcherData;

    /// <summary>
    /// Each value is used as an index into stat arrays, so the order must match the tables.
    /// </summary>
    public enum eStat { power, impact, force, pitch }
    public enum eRoom { curPro, everybodyPro, curStage, everybodyInternational, max }

    /// <summary>
    /// The two players of the match: the local user and the opponent, and which of them bats and
    /// which pitches now.
    /// </summary>
    public static PlayerData user { get { return NetData.instance.playerData; } }
    public static PlayerData enemy { get { return NetData.instance.enemyData; } }
    /// <summary>
    /// If the user's athlete pitches, hitter is the enemy and pitcher is the user.
    /// </summary>
    public static PlayerData hitter { get { return Player.instance.athlete.athletePos == Athlete.eAthlete.hitter ? user : enemy; } }
    public static PlayerData pitcher { get { return Player.instance.athlete.athletePos == Athlete.eAthlete.pitcher ? user : enemy; } }

    /// <summary>
    /// This player's match data, /DB/play/user or /DB/play/enemy.
    /// </summary>
    public JSONNode playJs { get { return Tables.rootJson["play"][this == user ? "user" : "enemy"]; } }

    Dictionary<string, DMTexture> _skillTexList;
    /// <summary>
    /// The icon texture of each skill of the match athlete, by skill name; a skill not loaded yet
    /// (a later match's athlete) is loaded when the list is asked for.
    /// </summary>
    public Dictionary<string, DMTexture> skillTexList {
        get {
            // The cache only grows: a texture already loaded is kept, and skills without a table
            // entry are skipped.
            if (_skillTexList == null) _skillTexList = new Dictionary<string, DMTexture>();
            foreach (var skill in playJs["athlete"]["skills"].AsObject.Dict) {
                JSONNode skillJson = Tables.instance.GetSkill(skill.Key);
                if (skillJson != null && !_skillTexList.ContainsKey(skill.Key)) _skillTexList[skill.Key] = FB2Resources.assetMng.LoadAsset<DMTexture>(skillJson["icon"].Value);
            }
            return _skillTexList;
        }
    }

    public PlayerData(JSONNode data)
    {
        Init(data);
    }
    public JSONClass athilte { get { return data["characters"][data["athlete"]].AsObject; } }
    public PlayerData Init(JSONNode data)
    {
        this.data = data;
        UpdateData();
        return this;
    }
    public void UpdateData()
    {
        JSONClass chaData = data["characters"][data["athlete"]].AsObject;
        // Without a bat key, batData keeps its earlier value, which is null on the first run.
        if (chaData != null && chaData.ContainsKey("bat")) {
            batData = data["bats"][chaData["bat"]].AsObject;
            if (!Tables.instance.chaJson.AsObject.ContainsKey(chaData["id"].Value)) {
                chaData["id"] = "h00";
            }
            if (batData != null && !Tables.instance.batJson.AsObject.ContainsKey(batData["id"].Value)) {
                batData["id"] = "bat01";
            }
        }
        // catcherData is always refreshed, and the same default-id substitution keeps table
        // lookups from missing.
        catcherData = data["catchers"][data["catcher"]].AsObject;
        if (catcherData != null && !Tables.instance.catcherJson.AsObject.ContainsKey(catcherData["id"].Value)) {
            catcherData["id"] = "c00";
        }
    }
    public void ReplaceData(JSONNode node)
    {
        // node must be a JSONClass; each top-level key is passed to data.Add before the cache is
        // rebuilt.
        foreach (var item in (node as JSONClass).Dict) {
            data.Add(item.Key, item.Value);
        }
        UpdateData();
    }
    public JSONNode GetTableCha()
    {
        JSONClass cha = data["characters"][data["athlete"]].AsObject;
        return Tables.instance.chaJson[cha["id"].Value];
    }
    public JSONNode GetTableBat()
    {
        JSONClass cha = data["characters"][data["athlete"]].AsObject;
        return Tables.instance.batJson[data["bats"][cha["bat"].Value]["id"].Value];
    }

    GameObject _character;
    [HideInInspector]
    public GameObject character {
        get {
            if (_character == null) {
                LoadCharacter();
            }
            return _character;
        }
        set {
            if (_character == value) return;
            if (_character) {
                // The old character's bat and the object itself are destroyed; assigning the
                // current object does nothing.
                DMScene.DestroyOnScene(_character.GetComponent<Character>().GetEquip(Character.eEquip.bat));
                _character.transform.parent = null;
                DMScene.DestroyOnScene(_character);
            }
            _character = value;
        }
    }
    public void LoadCharacter()
    {
        if (_character == null) {
            JSONClass cha = data["characters"][data["athlete"]].AsObject;
            // Reads batData, so UpdateData must have cached a bat.
            _character = Character.LoadCharacterFromID(cha["id"], batData["id"], new DMInstantiate(), cha);
        }
    }
    public void LoadCatcher()
    {
        if (_catcher == null) {
            _catcher = Catcher.LoadCatcherFromID(data["catchers"][data["catcher"]]["id"], new DMInstantiate());
        }
    }
    GameObject _catcher;
    [HideInInspector]
    public GameObject catcher {
        get {
            if (_catcher == null) LoadCatcher();
            return _catcher;
        }
        set {
            if (_catcher == value) return;
            if (_catcher) {
                _catcher.transform.parent = null;
                DMScene.DestroyOnScene(_catcher);
            }
            _catcher = value;
        }
    }

    public int GetStat(eStat stat)
    {
        JSONClass chaData = data["characters"][data["athlete"]].AsObject;

        int vStat = 0;

        // Sums the stat's entry from the character and bat tables, each item's own bonus and, if a
        // catcher is set, the catcher table and its bonus. For example, 300 + 120 + 20 + 0 = 440.
        JSONNode cha = Tables.instance.chaJson[chaData["id"]];
        JSONNode bat = Tables.instance.batJson[batData["id"]];
        vStat += cha["stat"][(int)stat].AsInt;
        vStat += bat["stat"][(int)stat].AsInt;
        if (chaData.ContainsKey("stat")) vStat += chaData["stat"][(int)stat].AsInt;
        if (batData.ContainsKey("stat")) vStat += batData["stat"][(int)stat].AsInt;

        if (catcherData != null) {
            JSONNode catcher = Tables.instance.catcherJson[catcherData["id"]];
            vStat += catcher["stat"][(int)stat].AsInt;
            if (catcherData.ContainsKey("stat")) vStat += catcherData["stat"][(int)stat].AsInt;
        }

        return vStat;
    }
    public float GetStat(eStat stat, string prop)
    {
        JSONArray ary = Tables.instance.statJson[stat.ToString()][prop].AsArray;
        int vStat = GetStat(stat);

        // Outside speed, the weight is vStat/999, so 440 gives about 0.44.
        DMFloatRange range = new DMFloatRange(ary[0].AsFloat, ary[1].AsFloat);

        // Speed ignores the summed stat and uses impact/power, capped at 1. A ratio at or above
        // ratioAry[1] selects the range ary[1]..ary[2], and a lower one selects ary[0]..ary[1].
        // For example, impact 300 with power 600 gives 0.5.
        if (prop == "speed") {
            DMFloatRange range2 = new DMFloatRange(ary[1].AsFloat, ary[2].AsFloat);

            JSONArray ratioAry = Tables.instance.statJson[stat.ToString()]["ratio"].AsArray;

            DMFloatRange ratioRange1 = new DMFloatRange(ratioAry[0].AsFloat, ratioAry[1].AsFloat);
            DMFloatRange ratioRange2 = new DMFloatRange(ratioAry[1].AsFloat, ratioAry[2].AsFloat);

            float ratio = (float)GetStat(eStat.impact) / (float)GetStat(eStat.power);
            if (ratio > 1.0f) ratio = 1.0f;
            if (ratio >= ratioRange2.min) return range2.GetValue(ratioRange2.GetWeight(ratio));
            return range.GetValue(ratioRange1.GetWeight(ratio));
        }

        return range.GetValue(vStat / 999f);
    }
    public float GetStat(string stat, string prop)
    {
        // Unknown names return 0.
        for (eStat e = eStat.power; e <= eStat.pitch; ++e) {
            // Names are compared exactly and case-sensitively with the enum names.
            if (e.ToString() == stat) return GetStat(e, prop);
        }
        return 0;
    }
    public int GetSkill(string skill)
    {
        JSONClass chaData = data["characters"][data["athlete"]].AsObject;
        JSONNode cha = Tables.instance.chaJson[chaData["id"]];
        // A skill missing from the character table returns 0, even if the player holds a bonus for
        // it.
        if (!cha["skills"].AsObject.ContainsKey(skill)) return 0;
        int vSkill = 0;
        string str = (string)cha["skills"][skill];
        // A non-integer table value is read as a multiplier of the pitch skill stat and truncated:
        // 0.5 with a stat of 60 gives 30.
        if (!int.TryParse(str, out vSkill)) vSkill = (int)(float.Parse(str, System.Globalization.CultureInfo.InvariantCulture) * GetStat(eStat.pitch, "skill"));
        if (chaData.ContainsKey("skills") && chaData["skills"].AsObject.ContainsKey(skill)) {
            vSkill += chaData["skills"][skill].AsInt;
        }
        // Bonuses can push the total past 98, so it is capped there.
        if (vSkill > 98) {
            vSkill = 98;
        }
        return vSkill;
    }
    public int GetSpecialSkill(string skill)
    {
        JSONClass chaData = data["characters"][data["athlete"]].AsObject;
        JSONClass bat = data["bats"][chaData["bat"]].AsObject;

        // Special-skill levels come only from the chosen bat's own skills.
        return bat.ContainsKey("skills") ? bat["skills"][skill].AsInt : 0;
    }
    public JSONClass GetSkills()
    {
        JSONNode cha = Tables.instance.chaJson[athilte["id"]];
        // Returns the table's skills for the current character without player bonuses, or null if
        // that node is not a JSONClass.
        return cha["skills"] as JSONClass;
    }
}
