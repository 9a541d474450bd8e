/*
 * Network singleton that survives scene loads and builds the JSON request header used for calls.
 * Awake registers it in both static fields and stores a version URL in Tables. Server errors are
 * stored in the PlayMaker JSON store and raised as an FSM event.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Security.Cryptography;

public class NetManager : DMWeb
{
    static NetManager _instance;
    public static string pack = "0";
    public string serverEditorUrl = "http://192.168.0.21:8888/fb2web";

    /// <summary>
    /// If no instance has woken yet, this calls NetData.Init and then returns whatever _instance
    /// holds, which can still be null.
    /// </summary>
    public static NetManager netMng
    {
        get {
            if (_instance == null) {
                NetData.Init();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        instance = this;
        DMScene.DontDestroyOnScene(gameObject);
        if (serverUrl.Contains("192.168.0")) {
            Tables.rootJson["login"]["fb2version"] = "http://192.168.0.21:8888/fb2version";
        } else {
            // Keeps serverUrl up to and including its last '/' and appends fb2version, so
            // a/b/fb2web becomes a/b/fb2version.
            Tables.rootJson["login"]["fb2version"] = serverUrl.Substring(0, 1 + serverUrl.LastIndexOf('/')) + "fb2version";
        }
    }


    #region CLIENT_DM

    public void DmError(JSONClass json)
    {
        JsonPlaymaker.SetJsonFromKey(null, errorStoreJs, json);
        SetDMError();
    }
    public void SetDMError()
    {
        // Pending sends are cleared before the error event fires.
        DMWebPlayMaker.ClearSendList();
        PlayMakerFSM pm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "FSM");
        if (pm != null) pm.SendEvent("NET / WEB ERROR");
    }
    public string errorStoreJs = "/DB/error/web";

    public JSONNode MakeJson(string method)
    {
        return JSONNode.Parse(MakeString(DMNative.personID, method));
    }
    public void SetPack(string packJs)
    {
        // pack is static, so every later MakeString call carries the last value set here.
        pack = (string)JsonPlaymaker.GetJsonFromKey(packJs, null);
    }
    public static string MakeString(string id, string method)
    {
        // Doubled braces are literal braces in string.Format; the values are inserted without
        // escaping.
        return string.Format("{{\"id\":\"{0}\",\"method\":\"{1}\",\"pack\":\"{2}\"}}", id, method, pack);
    }

    #endregion
}
