using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class DMFacebook : MonoBehaviour
{
	public string fsmName = "FSM";
	public string eventInitComplete = string.Empty;
	DMSimpleJSON.JSONClass temp;
	DMSimpleJSON.JSONClass tempFeed;
	DMSimpleJSON.JSONClass jsonStore;

	bool isGameLogin = false;
	bool isAppRequest = false;
	bool isFeedMsg= false;

	/// <summary>
	/// Runs from OnApplicationPause on every resume, so after the first init each resume only logs
	/// app activation again.
	/// </summary>
	public void FBInit() {
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			FB.Init(OnFBInitComplete, null);
		}
	}

	public void FBLoginForGameLogin() {
		isGameLogin = true;
		// The states are strings in the shared table so they can be read elsewhere; isConnecting
		// is reset in OnFBLoginComplete whatever the result.
		Tables.rootJson["facebook"]["isConnecting"] = "true";
		Tables.rootJson["facebook"]["isConnected"] = "false";
		FBLogin();
	}

	public void FBLogin() {
		List<string> permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("user_friends");
		FB.LogInWithReadPermissions(permissions, OnFBLoginComplete);
	}

	//SendRequest to Friends.
	public void FBRequestAsFriendSelector(DMSimpleJSON.JSONClass json) {
		if (!FB.IsLoggedIn) {
			isAppRequest = true;
			temp = json;
			FBLogin();
		} else {
			FB.AppRequest(
				json["FriendSelectorMessage"].Value,
				null,
				null,
				null,
				null,
				"{}",
				json["FriendSelectorTitle"].Value,
				OnFBRequestComplete);
		}
	}

	/// <summary>
	/// Only builds the parameter dictionary; nothing is sent.
	/// </summary>
	public void FBLogEvent(DMSimpleJSON.JSONClass json) {
		Dictionary<string, object> dict = null;
		if(json.ContainsKey("parameters")) {
			dict = new Dictionary<string, object>();
			foreach (KeyValuePair<string, DMSimpleJSON.JSONNode> kv in json["parameters"].AsObject.Dict) {
				dict[kv.Key] = kv.Value.Value;
			}
		}
	}
	
	public void FBLogPurchase(DMSimpleJSON.JSONClass json) {
		Dictionary<string, object> dict = null;
			if(json.ContainsKey("parameters")) {
				dict = new Dictionary<string, object>();
				foreach (KeyValuePair<string, DMSimpleJSON.JSONNode> kv in json["parameters"].AsObject.Dict) {
					dict[kv.Key] = kv.Value.Value;
				}
			}
		FB.LogPurchase(
			json["logPurchase"].AsFloat,
			json["currency"].Value,
			dict);
	}

	//Focus UnityWindow from Other.
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus == false) {
			// Check the pauseStatus to see if we are in the foreground
			// or background
			FBInit();
		}
	}

	//FB State{IsLoggedIn/IsInitialized}
	void OnFBInitComplete() {
		FB.ActivateApp(); //Facebook.Unity.AppEventName.ActivatedApp and Log Analytics.
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(this.gameObject, fsmName);
		if(fsm == null) return;
		fsm.SendEvent(eventInitComplete);
	}

	//FB Login Result :
	//(Need login) -> (Permission) -> (Complete)
	void OnFBLoginComplete(ILoginResult result) {
		// Queued actions are replayed only on success; every pending flag is cleared either way.
		if (result.Error != null) {
			Debug.Log("Error : " + result.Error);
		} else if (FB.IsLoggedIn) {
			if(isAppRequest) {
				FBRequestAsFriendSelector(temp);
			}

			if(isFeedMsg) {
				FBFeedMsg(tempFeed);
			}

			if(isGameLogin) {
				// AccessToken is read only after IsLoggedIn is confirmed.
				Debug.Log("This userID : " + result.AccessToken.UserId);
				Tables.rootJson["facebook"]["id"] = result.AccessToken.UserId;
				Tables.rootJson["facebook"]["isConnected"] = "true";
			}
		}

		if(isGameLogin) {
			Tables.rootJson["facebook"]["isConnecting"] = "false";
			isGameLogin = false;
		}

		if(isFeedMsg) {
			isFeedMsg = false;
		}

		if(isAppRequest) {
			isAppRequest = false;
		}
	}

	// Callback for Slect Friends
	public void OnFBRequestComplete(IResult result) {
	}

	//Waring for using FacebookSDK 7.7.0
	//On Response with OnFBLoginComplete Callback to FeedMessage
	public void FBFeedMsg(DMSimpleJSON.JSONClass json) {
		// When logged out, the JSON is parked in tempFeed and sent again by the login callback.
		if(FB.IsLoggedIn == false) {
			tempFeed = json;
			isFeedMsg = true;
			FBLogin();
			return;
		}
		jsonStore = json;
	}
}
