/*
 * A singleton component that loads the game's JSON tables from the asset manager into the static
 * rootJson tree. It offers path-based reads and writes and experience/level helpers over that
 * tree. On creation, Awake picks a quality level, keeps the object across scenes, registers the
 * instance and loads every table. LoadTables reads rootJson's "platform" entries for language and
 * market but never writes them, so they must already be present when it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

public class Tables : MonoBehaviour
{
    static Tables _instance;

    [HideInInspector]
    public static JSONClass rootJson = new JSONClass();

    [HideInInspector]
    public JSONNode chaJson;
    [HideInInspector]
    public JSONNode batJson;
    [HideInInspector]
    public JSONNode catcherJson;
    [HideInInspector]
    public JSONNode skillJson;
    [HideInInspector]
    public JSONNode statJson;
    [HideInInspector]
    public JSONNode upgradeJson;

    /// <summary>
    /// The enum names, through ToString, are used as top-level category keys in skillJson by
    /// GetSkill.
    /// </summary>
    public enum eSkillType
    {
        pitching,
        battingSpecial,
        pitchingSpecial,
    }

    public Tables()
    {

    }

    /// <summary>
    /// AddComponent runs Awake immediately, which registers the instance and loads all tables, so
    /// the first access does the full load.
    /// </summary>
    public static Tables instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject holder = new GameObject ("Tables");
				holder.AddComponent<Tables>();

                _instance = holder.GetComponent<Tables>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        string[] qArray = QualitySettings.names;
        string qualityTag = "FB2Low";
        int systemSize = SystemInfo.systemMemorySize;

        // The quality tag switches to the higher one when reported system memory is above 2548. If
        // no quality level carries the chosen name, the loop finds nothing and the current level
        // stays.
        if(systemSize > 2548)
            qualityTag = "FB2Normal";
            
        for(int i=0; i< qArray.Length; i++)
        {
            if(qArray[i] != qualityTag)
                continue;

            QualitySettings.SetQualityLevel(i, true);
            break;
        }

        DMScene.DontDestroyOnScene(gameObject);
        _instance = this;

        LoadTables();
    }

    public void LoadTables()
    {
        // The replacement dictionary is cleared before loading, and it is set again only when a
        // language file below parses.
        JSON.ReplaceDic = null;
        DMSimpleJSON.JSONNode etcjson = null;
        try
        {
            etcjson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/etc.json"));
        }
        catch (System.Exception)
        {
        }
        // The asset-manager copy is preferred. If that load throws or yields null, the bundled
        // "etc" resource is parsed instead.
        rootJson["etc"] = etcjson == null ? DMSimpleJSON.JSONNode.Parse((Resources.Load("etc") as TextAsset).text) : etcjson;

        string langTag = (string)rootJson["platform"]["language"];

        // The language code comes from the translation entry for langTag when that key exists. For
        // "ko" the same lookup runs even if the key is absent, and otherwise the "default" entry
        // is used.
        if ((rootJson["etc"]["translation"].AsObject.Count > 0 && rootJson["etc"]["translation"].AsObject.ContainsKey(langTag)) || langTag == "ko")
        {
            DMAssetManager.language_code = rootJson["etc"]["translation"][langTag].Value;
        }
        else
        {
            DMAssetManager.language_code = rootJson["etc"]["translation"]["default"].Value;
        }

        DMSimpleJSON.JSONNode strjson = null;
        try
        {
            strjson = DMSimpleJSON.JSONNode.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/str.json"));
        }
        catch (System.Exception)
        {
        }

        // Without str.json from the asset manager, the language-specific bundled str resource is
        // used and the method returns here. None of the later tables are loaded, so the fields
        // keep their earlier values.
        if (strjson == null)
        {
            rootJson["str"] = DMSimpleJSON.JSONNode.Parse((Resources.Load("str" + DMAssetManager.language_code) as TextAsset).text);
            return;
        }
        else
        {
            rootJson["str"] = strjson;

            if (!string.IsNullOrEmpty(DMAssetManager.language_code))
            {
                // Every key/value pair of the language file is copied as plain strings into
                // JSON.ReplaceDic for use by the JSON parser.
                JSONNode repJson = JSONNode.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/lang"+DMAssetManager.language_code+".json"));
                if(repJson != null)
                {
                    JSON.ReplaceDic = new Dictionary<string, string>();

                    foreach (KeyValuePair<string, JSONNode> pair in repJson.AsObject.Dict)
                    {
                        JSON.ReplaceDic[pair.Key] = pair.Value.Value;
                    }
                }
            }
        }

        chaJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/characters.json"));
        batJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/bats.json"));
        skillJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/skills.json"));
        statJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/stat.json"));
        catcherJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/catchers.json"));
        upgradeJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/upgrade.json"));
        // These tables are kept both as instance fields and under rootJson keys; item and the
        // tables below live only in rootJson.
        rootJson["characters"] = chaJson;
        rootJson["bats"] = batJson;
        rootJson["skills"] = skillJson;
        rootJson["stat"] = statJson;
        rootJson["catchers"] = catcherJson;
        rootJson["item"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/item.json"));
        

        string china_tag = rootJson["platform"]["market"].Value;

        JSONNode shopJson = null;
        // An empty market tag or "aos" selects shop.json, and any other tag selects
        // shop_<tag>.json. If that file yields null, the loader falls back to shop.json.
        if(string.IsNullOrEmpty(china_tag) || china_tag == "aos")
            shopJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop.json"));
        else
            shopJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop_"+china_tag+".json"));

        if(shopJson == null)
            shopJson = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop.json"));

        rootJson["shop"] = shopJson;
        rootJson["upgrade"] = upgradeJson;
        rootJson["trait"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/trait.json"));
        // The "buy07" entry is removed from the trait table right after loading.
        rootJson["trait"].Remove("buy07");
        rootJson["random"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/random.json"));
        rootJson["episode"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/episode.json"));
        rootJson["cardDic"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/cardDic.json"));
        rootJson["batDic"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/batDic.json"));
        rootJson["catcherDic"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/catcherDic.json"));
        rootJson["timeQuest"] = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/timeQuest.json"));
        
        DMObject.langCode = langTag;
        DMObject.langPath = JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/lang_font.json")) as JSONClass;

        JSONClass internationalJson = (JSONClass)JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/international.json"));
        JSONClass leaguesJson = (JSONClass)JSON.Parse(FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/leagues.json"));

        // In each international entry, "pro" and the numeric keys are swapped from league-name
        // strings to the matching leaguesJson nodes. Keys "0" through Count-3 are tried, so Count
        // 5 tries "0", "1" and "2", and keys that are absent are skipped.
        if(internationalJson != null && leaguesJson != null)
        {
            foreach(JSONNode node in internationalJson.Childs)
            {
                node["pro"] = leaguesJson[node["pro"].Value];

                int nCount = node.Count - 2;
                int nLoop = -1;

                while(++nLoop < nCount)
                {
                    string index = nLoop.ToString();

                    if(node.AsObject.ContainsKey(index) == false)
                        continue;

                    node[index] = leaguesJson[node[index].Value];
                }
            }
        }

        // This is stored even when either file failed to load and the resolution step was skipped.
        rootJson["international"] = internationalJson;
    }

    public JSONNode GetSkill(string name, eSkillType type)
    {
        string szType = type.ToString();

        // This returns null when the category has no such name.
        if (skillJson[szType].AsObject.ContainsKey(name))
            return skillJson[szType][name];

        return null;
    }

    public JSONNode GetSkill(string name, string typeStr)
    {
        if (skillJson[typeStr].AsObject.ContainsKey(name))
            return skillJson[typeStr][name];
        return null;
    }

    /// <summary>
    /// Categories are searched in their stored order, and the first category containing the name
    /// wins.
    /// </summary>
    public JSONNode GetSkill(string name)
    {
        foreach (JSONNode node in skillJson.Childs)
        {
            if (node.AsObject.ContainsKey(name))
                return node[name];
        }

        return null;
    }

    public JSONNode GetData(string path)
    {
        return GetData(path, rootJson);
    }

    /// <summary>
    /// The path is walked one slash-separated segment at a time. Arrays are indexed with int.Parse,
    /// so a non-numeric segment there throws. A missing object key, or a leaf value met before the
    /// path ends, returns null. For example, "a/0/b" reads key a, then element 0, then key b.
    /// </summary>
    public static JSONNode GetData(string path, JSONNode json)
    {
        string[] pathArray = path.Split('/');

        foreach (string key in pathArray)
        {
            if (json == null)
                break;

            System.Type type = json.GetType();

            if (type == typeof(JSONArray))
                json = json.AsArray[int.Parse(key)];
            else if (type == typeof(JSONClass) && json.AsObject.ContainsKey(key))
                json = json[key];
            else
                return null;
        }

        return json;
    }

    public void SetData(string path, string value)
    {
        SetData(rootJson, path, value);
    }

    /// <summary>
    /// All segments but the last are walked. A missing object key gets a new JSONClass, so "a/b/c"
    /// on an empty tree creates a and b. The last segment then receives the string, as an array
    /// index when its parent is an array. A numeric segment on an array is not created and must
    /// already exist.
    /// </summary>
    public static void SetData(JSONNode json, string path, string value)
    {
        string[] pathArray = path.Split('/');
        int nIndex = pathArray.Length - 1;
        int nIndex2 = -1;

        while (++nIndex2 < nIndex)
        {
            string key = pathArray[nIndex2];
            JSONArray jsonArray = json as JSONArray;

            if (jsonArray != null)
                json = jsonArray[int.Parse(key)];
            else if (json.AsObject.ContainsKey(key))
                json = json[key];
            else
                json = json[key] = new JSONClass();
        }

        JSONArray kArray = json as JSONArray;

        if (kArray != null)
            json[int.Parse(pathArray[nIndex])] = value;
        else
            json[pathArray[nIndex]] = value;
    }

    /// <summary>
    /// This is the same walk as the static string overload, starting at rootJson, but it stores a
    /// whole node at the final segment.
    /// </summary>
    public void SetData(string path, JSONNode value)
    {
        JSONNode json = rootJson;
        string[] pathArray = path.Split('/');
        int nIndex = pathArray.Length - 1;
        int nIndex2 = -1;

        while (++nIndex2 < nIndex)
        {
            string key = pathArray[nIndex2];
            JSONArray jsonArray = json as JSONArray;

            if (jsonArray != null)
                json = jsonArray[int.Parse(key)];
            else if (json.AsObject.ContainsKey(key))
                json = json[key];
            else
                json = json[key] = new JSONClass();
        }

        JSONArray kArray = json as JSONArray;

        if (kArray != null)
            json[int.Parse(pathArray[nIndex])] = value;
        else
            json[pathArray[nIndex]] = value;
    }

    /// <summary>
    /// Only src's top-level keys are copied; each overwrites the same key in des, and other keys of
    /// des are kept.
    /// </summary>
    public static void ReplaceJson(JSONNode des, JSONNode src)
    {
        foreach (KeyValuePair<string, JSONNode> pair in src.AsObject.Dict)
        {
            des[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// The table maps keys "0", "1", ... to rising exp thresholds, and the level is the index of
    /// the first threshold above exp. With {"0":100,"1":250}, exp 120 gives 1, and exp 300 gives 2,
    /// which equals Count and is the top level.
    /// </summary>
    public static int GetLv(JSONClass expTable, int exp)
    {
        int nCount = expTable.Count;
        int nIndex = -1;

        while (++nIndex < nCount)
        {
            if (exp < (expTable[nIndex.ToString()].AsInt))
            {
                return nIndex;
            }
        }

        return nCount;
    }

    /// <summary>
    /// Here the keys are read positionally as level numbers. The result is the value of the entry
    /// just before the first key greater than lv: 0 if the first key is already greater, and the
    /// last value if none is. With {"1":100,"5":300}, lv 3 gives 100.
    /// </summary>
    public static int GetExp(JSONClass expTable, int lv)
    {
        int nCount = expTable.Count;
        int nIndex = -1;

        while (++nIndex < nCount)
        {
            if (lv < (int.Parse(expTable.GetKey(nIndex))))
            {
                return nIndex == 0 ? 0 : (expTable[nIndex - 1].AsInt);
            }
        }

        return (expTable[nCount - 1].AsInt);
    }

    /// <summary>
    /// This walks the table like GetExp but returns the node itself, and null where GetExp would
    /// return 0.
    /// </summary>
    public static JSONNode GetExpNode(JSONClass expTable, int lv)
    {
        int nCount = expTable.Count;
        int nIndex = -1;

        while (++nIndex < nCount)
        {
            if (lv < (int.Parse(expTable.GetKey(nIndex))))
            {
                return nIndex == 0 ? null : (expTable[nIndex - 1]);
            }
        }

        return (expTable[nCount - 1]);
    }

    public static int GetRemainderExp(JSONClass expTable, int exp)
    {
        int nLv = GetLv(expTable, exp);
        // This is the exp gained beyond the current level's threshold; with {"0":100,"1":250}, exp
        // 120 gives 120 - 100 = 20.
        return nLv == 0 ? 0 : exp - (expTable[(nLv - 1).ToString()].AsInt);
    }

    /// <summary>
    /// This is the progress through the current level from 0 to 1. At level 0 it is exp over the
    /// first threshold, and at the top level it is 1. Otherwise it is (exp - previous) / (next -
    /// previous), so 120 with {"0":100,"1":250} gives 20 / 150, about 0.13.
    /// </summary>
    public static float GetRemainderRatio(JSONClass expTable, int exp)
    {
        int nLv = GetLv(expTable, exp);

        if (nLv == 0)
        {
            float nTotal = expTable[(nLv).ToString()].AsFloat;
            return exp / nTotal;
        }
        else if (nLv == expTable.Count)
        {
            return 1;
        }

        float nVar = expTable[(nLv - 1).ToString()].AsFloat;

        return (exp - nVar) / ((expTable[(nLv).ToString()].AsFloat) - nVar);
    }

    /// <summary>
    /// Each key of where must match: the value of des under that key has to equal at least one
    /// listed child value. An empty where returns true.
    /// </summary>
    public bool WhereIs(JSONClass des, JSONClass where)
    {
        foreach (KeyValuePair<string, JSONNode> pair in where.Dict)
        {
            bool all = false;
            string value = des[pair.Key].Value;

            foreach (JSONNode node in pair.Value.Childs)
            {
                if (value != node.Value)
                    continue;

                all = true;
                break;
            }

            if (!all)
                return false;
        }

        return true;
    }
}
