/*
 * Wraps several ad SDKs (Unity Ads, AdMob interstitials, IGAW interstitial and ending ads, TNK)
 * behind public methods on one MonoBehaviour. Unity Ads status goes back to the caller by writing
 * into the "result" key of a JSONNode the caller passes in; the node is also kept in a field so
 * the show callback can fill it later. AdMob needs InitAdmob before ShowInterstitial, and IGAW
 * interstitials need InitIgawAD before any show or close event. IGAW event handlers are removed
 * and the plugin destroyed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using DMSimpleJSON;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class ad : MonoBehaviour {

	/// <summary>
	/// Last node handed to IsReadyUnityAd or ShowUnityAd; the show callback writes into whichever
	/// node was stored most recently.
	/// </summary>
	private JSONNode result;

	[SerializeField] string uadAndroidGameID = "UNITY_ADS_ANDROID_GAME_ID";
	[SerializeField]string uadIphoneGameID = "UNITY_ADS_IOS_GAME_ID";

	private string zone;

	[SerializeField] string adMobUnitIDAndroid = "ADMOB_ANDROID_UNIT_ID";
	[SerializeField] string adMobUnitIDIOS = "ADMOB_IOS_UNIT_ID";
	InterstitialAd interstitial;
		
	IgawDisplayAd.Interstitial.Interstitial interstitialAd;

	string ENDING_SPOTKEY = "IGAW_ENDING_SPOT_KEY";

	public void InitUnityAd(bool testMode){
		Advertisement.Initialize (uadAndroidGameID, testMode);
	}

	public void SetZoneID(string zone){
		// An empty zone is stored as null rather than as an empty string.
		if (string.IsNullOrEmpty(zone)) {
			zone = null;
		}

		this.zone = zone;
	}

	public void IsReadyUnityAd(JSONNode result){
		result ["result"] = string.Empty;
		this.result = result;

		// Reports "false" while an ad is on screen even if the zone is ready.
		if (Advertisement.isShowing) {
			this.result["result"] = "false";
		}else if (Advertisement.IsReady (zone)) {
			this.result["result"] = "true";
		}else{
			this.result["result"] = "false";
		}
	}

	public void ShowUnityAd(JSONNode result){
		// Stays an empty string until AdCallbackhandler writes the ShowResult name, so a caller
		// can poll the same node for completion.
		result ["result"] = string.Empty;
		this.result = result;

		ShowOptions options = new ShowOptions ();
		options.resultCallback = AdCallbackhandler;
		Advertisement.Show (zone, options);
	
	}

	/// <summary>
	/// Polls once per frame until no ad is showing and the zone is ready, then shows with the same
	/// callback as ShowUnityAd.
	/// </summary>
	IEnumerator ShowAd (string zone){
		while (Advertisement.isShowing) {
			yield return null;
		}

		while (!Advertisement.IsReady(zone)) {
			yield return null;
		}

		ShowOptions options = new ShowOptions ();
		options.resultCallback = AdCallbackhandler;

		Advertisement.Show (zone, options);
	}

	void AdCallbackhandler(ShowResult result){
		this.result ["result"] = result.ToString ();
	}

	public void InitAdmob() {

		interstitial = new InterstitialAd(adMobUnitIDAndroid);
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);

		
	}
	void ShowBanner() {

	}
	public void ShowInterstitial() {
		StartCoroutine(ShowAdMob());
	}

	IEnumerator ShowAdMob() {
		// Throws if InitAdmob has not run, since interstitial is still null.
		while(!interstitial.IsLoaded()) {
			yield return null;
		}
		interstitial.Show ();
		// Loads a fresh interstitial so the next ShowInterstitial call has one to wait on.
		InitAdmob ();
	}

	void InitED(string ENDING_SPOTKEY) {
		this.ENDING_SPOTKEY = ENDING_SPOTKEY;
		IgawDisplayAd.IgawDisplayAdPlugin.loadEndingAd(ENDING_SPOTKEY);
	}
	void ShowED() {
		IgawDisplayAd.IgawDisplayAdPlugin.showEndingAd(ENDING_SPOTKEY);
	}

	public void InitIgawAD(string INTERSTITIAL_SPOTKEY){
		// Only the first call creates the ad; later calls keep the first spot key.
		if(interstitialAd == null){
			interstitialAd = new IgawDisplayAd.Interstitial.Interstitial (INTERSTITIAL_SPOTKEY);
			if(interstitialAd != null){
				interstitialAd.OnInterstitialReceiveSuccess += OnInterstitialReceiveSuccess;
				interstitialAd.OnInterstitialReceiveFailed += OnInterstitialReceiveFailed;
				interstitialAd.OnInterstitialClosed += OnInterstitialClosed; 
			}
		}
	}

	void ShowAD(){
		if(interstitialAd != null){
			interstitialAd.showInterstitialAd ();
		}
	}

	public void OnInterstitialReceiveSuccess(object sender, System.EventArgs args){
	}
	public void OnInterstitialReceiveFailed(object sender, IgawDisplayAd.Common.ErrorResult errorResult){
	}

	public void OnInterstitialClosed(object sender, System.EventArgs args){
		// Requires a PlayMakerFSM on the same GameObject to receive the "ok" event.
		this.gameObject.GetComponent<PlayMakerFSM>().SendEvent( "ok" );
	}
	void OnDestroy(){
		if(interstitialAd != null){
			interstitialAd.OnInterstitialReceiveSuccess -= OnInterstitialReceiveSuccess;
			interstitialAd.OnInterstitialReceiveFailed -= OnInterstitialReceiveFailed;
			interstitialAd.OnInterstitialClosed -= OnInterstitialClosed; 
		}
		IgawDisplayAd.IgawDisplayAdPlugin.destroy();
	}

	#region  TNK_SDK

	/// <summary>
	/// Prepares the "gameend" ad without showing it.
	/// </summary>
	public void ShowTnkEnd() {
		//PrepareInterstitialAd의 전달인자는 광고Logic입니다.
		TnkAd.Plugin.Instance.prepareInterstitialAd ("gameend","ad");
	}

	/// <summary>
	/// TNK 일반 광고 보여주기. (logic : 광고 종류)
	/// </summary>
	public void ShowTnkAd(string logic) {
		//PrepareInterstitialAd의 전달인자는 광고Logic입니다.
		TnkAd.Plugin.Instance.prepareInterstitialAd(logic);
		//준비된 광고를 보여주는 함수입니다.
		TnkAd.Plugin.Instance.showInterstitialAd();

	}

	#endregion
}
