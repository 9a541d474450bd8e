/*
 * Bridges Unity and the Android activity. Requests go out as JSON strings to the activity's
 * RecvMessage, and replies come back as JSON strings in CallbackJavaFunc, which routes each one by
 * its "method" field. A reply goes first to this component's own handlers, then to registered
 * GameObjects, then to a per-method delegate and finally to a catch-all delegate. The handlers
 * write platform state into Tables.rootJson["platform"], while P2P messages are queued and passed
 * to DMGooglePlay one per frame. Awake sets the static instance and the activity, so it must run
 * before Init or any send.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;


public class DMNative : MonoBehaviour
{
	public static DMNative instance;
	/// <summary>
	/// Stays null when not on Android, so every native call checks it first and does nothing in the
	/// editor.
	/// </summary>
	AndroidJavaObject curActivity;
	
	public DMDelagate.CallbackJson reciveCall = null;
	public Dictionary<string, DMDelagate.CallbackJson> reciveDic = new Dictionary<string, DMDelagate.CallbackJson>();
	/// <summary>
	/// Queue of received P2P messages: RecvP2P appends to the end and Update takes from the front.
	/// </summary>
	List<JSONNode> recvList = new List<JSONNode>();
	/// <summary>
	/// Extra receivers of each native callback. AddRecive rejects duplicates, and destroyed objects
	/// are pruned during dispatch.
	/// </summary>
	List<GameObject> reciveObjs = new List<GameObject>();
	public static string personID = string.Empty;

	void Awake()
	{
		instance = this;

		AndroidJNI.AttachCurrentThread();

		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}

		DMScene.DontDestroyOnScene(gameObject);
	}

	/// <summary>
	/// 맨 처음 실행해야 하는 함수
	/// DMAndroid.java : DMSetAppActive
	/// </summary>
	/// <param name="senderID">Game Object Name</param>
	public void Init(string senderID)
	{
		Tables.rootJson["platform"]["isConnecting"] = "true";

		if (curActivity != null)
			curActivity.Call("DMSetAppActive", senderID);
	}

	public void InitLocale()
	{
		if (curActivity != null)
			curActivity.Call("DMInitLocale", string.Empty);
	}

	void OnApplicationQuit()
	{
		if (curActivity != null)
			curActivity.Call("DMSetAppInactive", true);
	}

	public void SetPlatform(string keyValue)
	{
		// Expects "key/value". For example, "market/abc" sets platform.market to "abc". Input
		// without a slash makes s[1] throw, and any text after a second slash is ignored.
		string[] s = keyValue.Split('/');
		Tables.rootJson["platform"][s[0]] = s[1];
	}

	public void OnInitLocale(JSONNode json)
	{
		// An empty country becomes "--"; any other value is uppercased, so "kr" becomes "KR".
		string country = string.IsNullOrEmpty(json["country"].Value) ? "--" : json["country"].Value.ToUpper();
		
		Tables.rootJson["platform"]["market"] = json["market"].Value;
		Tables.rootJson["platform"]["country"] = country;
		Tables.rootJson["platform"]["language"] = json["language"].Value.ToLower();
		
		// initCountry is written only once, so later locale callbacks keep the first country seen.
		if (!Tables.rootJson["platform"].AsObject.ContainsKey("initCountry"))
		{
			Tables.rootJson["platform"]["initCountry"] = country;
		}
	}

	public void OnSetAppActive(JSONNode json)
	{
		//app isGPSFailed
		Tables.rootJson["platform"]["isGPSFailed"].AsBool = json["isGPSFailed"].AsBool;
		// isSetActive is always the inverse of the reported isGPSFailed.
		Tables.rootJson["platform"]["isSetActive"].AsBool = !json["isGPSFailed"].AsBool;
		Tables.rootJson["platform"]["regId"] = json["regId"];
	}


	//====================================================================

	public void RecvP2P(JSONNode json)
	{
		JSONClass jclass = json["p2p"] as JSONClass;
		// A p2p object that already has a "code" key is kept as is. Anything else is treated as a
		// string and decrypted.
		json["p2p"] = (jclass == null || !jclass.ContainsKey("code")) ?	DMGooglePlay.p2pDecryption(json["p2p"].Value) : jclass;
		recvList.Add(json);
	}

	void Update()
	{
		if (recvList.Count == 0)
			return;

		// At most one queued message is handled per frame, so a burst is spread over several
		// frames in arrival order.
		DMGooglePlay.instance.GooRecvP2P(recvList[0]["p2p"]);
		recvList.RemoveAt(0);
	}

	public void ResetP2PData()
	{
		recvList.Clear();
		// Clears the pending queue and DMGooglePlay's backup together, so neither can replay old
		// data.
		DMGooglePlay.instance.p2pBackup = null;
	}



	//====================================================================



	public void SendNative(JSONNode json)
	{
		if (curActivity != null)
			curActivity.Call("RecvMessage", json.ToString());
	}

	public void AddRecive(GameObject reciveObj)
	{
		if (reciveObjs.Contains(reciveObj))
			return;
		
		reciveObjs.Add(reciveObj);
	}

	public void RemoveRecive(GameObject reciveObj)
	{
		reciveObjs.Remove(reciveObj);
	}

	public void RemoveReciveAll()
	{
		reciveObjs.Clear();
	}

	public void CallbackJavaFunc(string strValue)
	{
		JSONClass json = (JSONClass)JSONNode.Parse(strValue);
		
		// A null parse result is logged with the raw string and dropped.
		if (json == null)
		{
			Debug.LogError(strValue);
			return;
		}
		
		string method = (string)json["method"];
		
		// Handlers on this object, such as onConnected, update the platform state before any
		// registered object or delegate sees the reply.
		SendMessage(method, json, SendMessageOptions.DontRequireReceiver);
		
		// Iterates over a copy so destroyed objects can be removed from reciveObjs inside the
		// loop.
		foreach (GameObject o in reciveObjs.ToArray())
		{
			if (o == null)
			{
				reciveObjs.Remove(o);
				continue;
			}

			Debug.Log("CallbackJavaFunc : " + o.name);

			o.SendMessage(json["method"], json, SendMessageOptions.DontRequireReceiver);
		}

		if (reciveDic.ContainsKey(method))
			reciveDic[method](json);

		if (reciveCall != null)
			reciveCall(json);
	}

	//====================================================================

	public static JSONNode MakeJson(string cls, string method)
	{
		// For example, MakeJson("DMUtil", "OpenUri") yields {"class":"DMUtil","method":"OpenUri"}.
		// Callers add further fields before sending.
		return JSONNode.Parse(string.Format("{{\"class\":\"{0}\",\"method\":\"{1}\"}}", cls, method));
	}

	//--------------------------------------------------------------------
	#region googlePlay

	public void ConnectPlatform()
	{
		Tables.rootJson["platform"]["isConnecting"] = "true";
		SendNative(MakeJson("DMGooglePlus", "Connect"));
	}
	#endregion

	public void UtilOpenUri(string url)
	{
		JSONClass json = MakeJson("DMUtil", "OpenUri").AsObject;
		json["url"] = url;
		SendNative(json);
	}

	public void UtilShowWeb(string url)
	{
		JSONClass json = MakeJson("DMUtil", "ShowWeb").AsObject;
		json["url"] = url;
		SendNative(json);
	}

	public void SetPersonID()
	{
		personID = Tables.rootJson["user"]["id"].Value;
		// Other components on this GameObject that define SetUserID receive the id; having no
		// receiver is allowed.
		SendMessage("SetUserID", personID, SendMessageOptions.DontRequireReceiver);
	}


	//--------------------------------------------------------------------
	#region callback functions

	void onLog(JSONNode json)
	{
		Debug.Log(json["message"].Value);
	}

	void onErrorLog(JSONNode json)
	{
		Debug.Log(json["message"].Value);
	}


	#region googlePlay
	void onConnected(JSONNode json)
	{
		Tables.rootJson["platform"]["platform"] = "googlePlus";
		Tables.rootJson["platform"]["nickname"] = (json["name"]);
		Tables.rootJson["platform"]["imageUrl"] = (json["imageUrl"]);
		// Clears the isConnecting flag that Init or ConnectPlatform set.
		Tables.rootJson["platform"]["isConnecting"] = "false";
		Tables.rootJson["platform"]["isConnected"] = "true";
		Tables.rootJson["platform"]["id"] = (json["id"]);
	}

	void onConnectionFailed(JSONNode json)
	{
		Tables.rootJson["platform"]["isConnecting"] = "false";
		Tables.rootJson["platform"]["isConnected"] = "false";
		Tables.rootJson["platform"]["isGPSFailed"].AsBool = json["isGPSFailed"].AsBool;
	}

	void onResolutionError(JSONNode json)
	{
		Tables.rootJson["platform"]["isConnecting"] = "false";
		Tables.rootJson["platform"]["isConnected"] = "false";
		Tables.rootJson["platform"]["isResolutionError"] = "true";
	}

	void onConnectCheck(JSONNode json)
	{
		// The native side's view of the connection goes under separate check keys, leaving
		// isConnected untouched.
		Tables.rootJson["platform"]["check"] = "true";
		Tables.rootJson["platform"]["checkConnecting"] = (json["isConnecting"].Value);
		Tables.rootJson["platform"]["checkConnected"] = (json["isConnected"].Value);
	}
	#endregion
	#endregion
}
