/*
 * Drives the Igaworks analytics and LiveOps plugins from Unity lifecycle events. A session starts
 * once Tables.rootJson holds platform.initCountry, ends on pause, destroy or quit, and restarts on
 * resume. isStartSession records whether a session is open, so endSession is sent only for an open
 * one. The public methods pass strings on to plugin calls for the user id, push, retention,
 * purchases and first-time events.
 */
using UnityEngine;
using System.Collections;
using IgawDisplayAd;
using IgaworksUnityAOS;

 public class Igaworks : MonoBehaviour {
	bool isStartSession = false;
	void Awake() {
		//Init
		IgaworksUnityPluginAOS.InitPlugin();
		//Start Application
		IgaworksUnityPluginAOS.Common.startApplication();
	}

	/// <summary>
	/// Waits frame by frame until rootJson contains platform.initCountry, then sets up display ads
	/// and sends the country as targeting data.
	/// </summary>
	IEnumerator Start() {
		while(!Tables.rootJson.ContainsKey("platform") ||
		      !Tables.rootJson["platform"].AsObject.ContainsKey("initCountry")) {
			yield return null;
		}

		IgawDisplayAdPlugin.init();
		if(!isStartSession) {
			isStartSession = true;
			IgaworksUnityPluginAOS.Common.startSession();
		}
		IgaworksUnityPluginAOS.LiveOps.setTargetingData("country", Tables.rootJson["platform"]["initCountry"].Value);
	}
	void OnDestroy() {
		EndSession();
	}
	void OnApplicationQuit() {
		EndSession();
	}

	public void EndSession() {
		if(isStartSession) {
			IgaworksUnityPluginAOS.Common.endSession();
		}
		// Cleared in every case, so a later resume or Start can open a new session.
		isStartSession = false;
	}

	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			EndSession();
		} else {
			// On resume a session is restarted even if Start has not yet reached its first
			// startSession; Start then keeps this one.
			isStartSession = true;
			IgaworksUnityPluginAOS.Common.startSession();
			IgaworksUnityPluginAOS.LiveOps.resume();
		}
	}

	public void SetUserID(string userID) {
		IgaworksUnityPluginAOS.Common.setUserId(userID);
		IgaworksUnityPluginAOS.LiveOps.initialize();
		IgaworksUnityPluginAOS.LiveOps.setNotificationIconName("notification");
	}

	public void PushEnable(string enable) {
		// DMData.toBool turns the string argument into the flag that enables or disables the
		// service.
		IgaworksUnityPluginAOS.LiveOps.enableService(DMData.toBool(enable));
	}
	//Table JSON Value Group
	public void SetTargetingData(string group) {
		IgaworksUnityPluginAOS.LiveOps.setTargetingData(group, string.Empty);
	}
	//Analytics's Events
	//ServerToResource
	public void Retention(string action) {
		IgaworksUnityPluginAOS.Adbrix.retention(action);
	}
	//Result SetMoney
	public void SetBuy(string buy) {
		Debug.Log(buy);
		IgaworksUnityPluginAOS.Adbrix.buy(buy);
	}

	public void SetFirstTimeExperience(string activityName) {
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(activityName);
	}
	//TnkSDK's Events
	//ResultSetMoney
	public void tnkSetBuy(string buy) {
		TnkAd.Plugin.Instance.buyCompleted(buy);
	}
}
