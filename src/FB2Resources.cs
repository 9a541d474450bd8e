/*
 * Loads prefabs and textures from a source chosen by the path string: a URL, a path under the
 * Resources folder, or the asset manager. Static accessors return the resource, asset-manager,
 * scene and streaming-texture singletons, calling Init when one is missing. Data prefs are saved
 * when this component is destroyed or the app pauses.
 */
using UnityEngine;
using System;

public class FB2Resources : MonoBehaviour {
	static public string resources = "/Resources/";
	static public DMResource resource { get{
		if(DMResource.instance == null) { Init(); }
		return DMResource.instance; }
	}

	static public DMAssetManager assetMng { get {
		if(DMAssetManager.instance == null) { Init(); }
		return DMAssetManager.instance; }
	}

	static public DMScene scene { get {
		if(DMScene.instance == null) { Init();}
		return DMScene.instance;
	}}
	
	static public DMStreamingTexture streamingTex { get {
		if(DMStreamingTexture.instance == null) { Init();}
		return DMStreamingTexture.instance;
	}}

	static public string assetError = string.Empty;

	public void OnDestroy() {
		DMDataPrefs.Save();
	}
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			DMDataPrefs.Save();
		}
	}

	static public GameObject LoadGameObject(String objectPath, DMInstantiate inst) {
		if(objectPath.Contains(resources)) {
			// For example, "Assets/Resources/ui/icon.prefab" becomes "ui/icon.prefab" and, with
			// its extension cut at the last dot, "ui/icon" is passed to Resources.Load.
			string res = objectPath.Substring(objectPath.IndexOf(resources) + resources.Length);
			int index = res.LastIndexOf('.');
			GameObject pref = Resources.Load<GameObject>(index == -1 ? res : res.Substring(0, res.LastIndexOf('.')));
			GameObject go = inst == null ? 
				DMScene.InstantiateOnScene(pref) :
				DMScene.InstantiateOnScene(pref, inst.coor, inst.angle);
			go.name = pref.name;

			return go;
		}
		
		DMAssetObject obj = assetMng.LoadAsset<DMAssetObject>(objectPath);
		return inst == null ? obj.Instantiate().gameObject : obj.Instantiate(inst).gameObject;
	}

	static public void LoadTexture(String objectPath, UITexture uiTex) {
		// The URL check comes first, so an http path that also contains /Resources/ is still
		// streamed. On a null texture, uiTex is left unchanged.
		if(objectPath.Contains("https://") || objectPath.Contains("http://")) {
			streamingTex.SetTexture(objectPath, uiTex);
		} else if(objectPath.Contains(resources)) {
			string res = objectPath.Substring(objectPath.IndexOf(resources) + resources.Length);
			int index = res.LastIndexOf('.');
			Texture tex = Resources.Load<Texture>(index == -1 ? res : res.Substring(0, res.LastIndexOf('.'))); // WP8 Bug, Not Null Check
			if(tex == null) { return; }
			uiTex.SetDMTexture(new DMTexture(tex));
		} else {
			DMTexture tex = assetMng.LoadAsset<DMTexture>(objectPath);
			if(tex == null) { return; }
			uiTex.SetDMTexture(tex);
		}
	}


	/// <summary>
	/// Only checks DMResource.instance, so once DMResource exists the other accessors' calls here
	/// create nothing.
	/// </summary>
	static private void Init() {
		Debug.Log("FB2Resource Init");

		if(DMResource.instance == null) {
			
			GameObject obj = Resources.Load<GameObject>("DMResource");
			
			GameObject dmRes = Instantiate(obj) as GameObject;
			DMScene.DontDestroyOnScene(dmRes.gameObject);
			dmRes.name = obj.name;
		}
	}

	void SetTargetFrameRate(int frame) {
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = frame;
	}
	
	public void ApplyGCCollect() {
		System.GC.Collect();
	}
	
	public void ApplyUnloadUnusedAssets() {
		Resources.UnloadUnusedAssets();
	}
}
