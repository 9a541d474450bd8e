/*
 * Builds a scene from a JSON description loaded by GUID through DMAssetManager: lightmaps first,
 * then a tree of objects, then ambient light and skybox, and last the caller's callback. Static
 * lists shared across scenes track the asset GUIDs loaded for the current scene, the GUIDs kept
 * across scenes and the objects queued for destruction. DestroyLoadOnScene uses these lists to
 * tear a scene down and release its bundles. Static helpers instantiate, persist and destroy
 * objects, going through DMGameObject when the object carries one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class DMScene : MonoBehaviour {
	static public bool IsLoadScene = false;
	/// <summary>
	/// GUIDs of assets loaded for the current scene; DestroyLoadOnScene hands them to
	/// RemoveAssetBundle, then clears the list.
	/// </summary>
	static public List<string> sceneObjects = new List<string>();
	/// <summary>
	/// GUIDs exempt from sceneObjects; nothing in this class clears this list, so an exemption
	/// lasts across scene changes.
	/// </summary>
	static public List<string> dontDestroyObjects = new List<string>();
	static public List<UnityEngine.Object> destroyObjects = new List<UnityEngine.Object>();
	/// <summary>
	/// Skybox materials and lightmap textures of the current scene, held until DestroyLoadOnScene
	/// clears the list.
	/// </summary>
	static public List<DMObject> sceneMaps = new List<DMObject>();

	int iSceneCount = 0;
	static public DMScene instance;
	DMDelagate.Callback loadEnd;

	[HideInInspector]
	public bool IsLoding = false;
	public string defaultSkyMat = "Assets/Land/Common/sky/h_s_sunset01/h_s_sunset01.mat";
	void Awake() { instance = this;}

	/// <summary>
	/// The load runs in a coroutine over later frames. When this method returns, IsLoding is still
	/// true and loadEnd has not been called. A second call before completion replaces the stored
	/// loadEnd.
	/// </summary>
	public void LoadScene(string path, bool checkInScene, DMDelagate.Callback loadEnd) {
		this.loadEnd = loadEnd;
		IsLoding = true;

		Debug.Log("LoadScene:" + path);
		DMAssetManager assetMng = DMAssetManager.instance;
		DMSimpleJSON.JSONClass json = assetMng.LoadAssetJson(assetMng.GetAssetGUID(path)) as DMSimpleJSON.JSONClass;
		StartCoroutine(LoadSceneIm(json, checkInScene));
		Debug.Log("LoadEnd:" + path);
	}

	//Instantiate All object
	IEnumerator LoadScene(DMSimpleJSON.JSONClass json) {
		yield return null;
		if(json["lightMap"].Count > 0) {
			yield return StartCoroutine(LoadSceneLightMap(json));
		}

		if(json.ContainsKey("childs")) {
			yield return StartCoroutine(LoadSceneAsset(null, json["childs"].AsArray));
		}

		RenderSettings.ambientLight = DMData.Json2Color(json["ambient"].AsArray);
		Debug.Log("SkyBox:" + (json.ContainsKey("skybox") ? (string)json["skybox"] : "none"));
		SetSkyBox(json);
		IsLoding = false;
	}

	/// <summary>
	/// Without a skybox key the current RenderSettings skybox is left as it is. The loaded material
	/// goes into sceneMaps so it stays referenced until the scene is torn down.
	/// </summary>
	void SetSkyBox(DMSimpleJSON.JSONClass json) {
		if(!json.ContainsKey("skybox")) {
			Debug.Log("No SkyBox");
			return;
		}
		string guid = (string)json["skybox"];
		Debug.Log("Set SkyBox" + guid);

		DMAssetManager assetMng = DMAssetManager.instance;
		DMMaterial mat = assetMng.LoadAssetFromGUID<DMMaterial>(guid);
		RenderSettings.skybox = mat.material;
		sceneMaps.Add(mat);
	}

	 /// <summary>
	 /// Resolves one JSON entry by the first key present. childIndex reuses an existing child of
	 /// parent, resource instantiates a Resources prefab, a non-empty guid instantiates a bundle
	 /// asset, and otherwise an empty named GameObject is made. Returns null when the entry can't
	 /// be resolved: childIndex 2 under a parent with 2 children fails the index check, and so does
	 /// a GUID load that throws.
	 /// </summary>
	 Transform LoadAsset(Transform parent, DMSimpleJSON.JSONClass json) {
		DMAssetManager assetMng = DMAssetManager.instance;
		Transform tm = null;
		string guid = (string)json["guid"];

		if(json.ContainsKey("childIndex")) {
			int index = json["childIndex"].AsInt;
			if(parent == null) { Debug.LogError("Parent Null:" + guid); return null;}
			if(index >= parent.childCount) { Debug.LogError("ChildCount Over:" + parent.name); return null;}
			tm = parent.GetChild(index);

			// A reused child keeps its transform; only the lightmap index and tiling/offset from
			// the JSON are applied to its Renderer.
			if(json.ContainsKey("lightmapIndex")) {
				  tm.GetComponent <Renderer>().lightmapIndex = json["lightmapIndex"].AsInt;
				  tm.GetComponent <Renderer>().lightmapScaleOffset = DMData.Json2Vector4(json["lightmapTilingOffset"].AsArray);
			}
		}
		else if(json.ContainsKey("resource")) {
			string res = (string)json["resource"];
			GameObject go = (GameObject)Resources.Load(res, typeof(GameObject));
			tm = InstantiateOnScene(go).transform;
			tm.name = (string)json["name"];
			DMTransform.SetChild(parent,
			                   tm,
			                   DMData.Json2Vector3(json["position"].AsArray),
			                   DMData.Json2Quatenion(json["rotate"].AsArray),
			                   DMData.Json2Vector3(json["scale"].AsArray));
		}
		else if(!string.IsNullOrEmpty(guid)) {
			// Any exception while loading or instantiating is logged with the GUID and the running
			// count and leaves tm null, so the caller moves on to the next entry.
			try {
				DMInstantiate inst = new DMInstantiate(parent, 
				                                       DMData.Json2Vector3(json["position"].AsArray),
				                                       DMData.Json2Quatenion(json["rotate"].AsArray),
				                                       DMData.Json2Vector3(json["scale"].AsArray));
			    
				DMAssetObject obj = assetMng.LoadAssetFromGUID<DMAssetObject>(guid);
				DMGameObject go = obj.Instantiate(inst);
				iSceneCount++;

				if(json.ContainsKey("lightmapIndex")) {
					  go.GetComponent <Renderer>().lightmapIndex = json["lightmapIndex"].AsInt;
					go.GetComponent <Renderer>().lightmapScaleOffset = DMData.Json2Vector4(json["lightmapTilingOffset"].AsArray);
				}

				tm = go.transform;
				tm.name = (string)json["name"];
			} catch(System.Exception err) {
				Debug.LogError(err.Message + ":" + guid + " count:" + iSceneCount);
			}
		}
		else {
			GameObject go = new GameObject((string)json["name"]);
			tm = go.transform;
			DMTransform.SetChild(parent, 
			                   tm,
			                   DMData.Json2Vector3(json["position"].AsArray),
			                   DMData.Json2Quatenion(json["rotate"].AsArray),
			                   DMData.Json2Vector3(json["scale"].AsArray));
		}
		return tm;
	}

	 IEnumerator LoadSceneAsset(Transform parent, DMSimpleJSON.JSONArray childs) {
		foreach (DMSimpleJSON.JSONNode asset in childs.Childs) {
			Transform tm = LoadAsset(parent, asset.AsObject);
			yield return null;
			if(asset.AsObject.ContainsKey("childs")) {
				yield return StartCoroutine(LoadSceneAsset(tm, asset["childs"].AsArray));
			}
		}
	}

	IEnumerator LoadSceneLightMap(DMSimpleJSON.JSONClass json) {
		DMSimpleJSON.JSONArray lightMap = json["lightMap"].AsArray;
		LightmapData[] light = new LightmapData[lightMap.Count];
		DMAssetManager assetMng = DMAssetManager.instance;
		
		bool IsStremingTexture = DMMaterial.IsStremingTexture;
		DMMaterial.IsStremingTexture = false;
		for(int i = 0 ; i < lightMap.Count ; i++) {
			string farFile = (string)lightMap[i]["Far"];
			string nearFile = (string)lightMap[i]["Near"];
			light[i] = new LightmapData();
			
			if(!string.IsNullOrEmpty(farFile)) {
				light[i].lightmapFar = assetMng.LoadAssetFromGUID<DMTexture>(farFile).texture as Texture2D;
			}
			if(!string.IsNullOrEmpty(nearFile)) {
				light[i].lightmapNear = assetMng.LoadAssetFromGUID<DMTexture>(nearFile).texture as Texture2D;
			}
			yield return null;
		}
		
		DMMaterial.IsStremingTexture = IsStremingTexture;
		LightmapSettings.lightmaps = light;
		LightmapSettings.lightmapsMode = json["lightMapMode"] == (string)"Single" ? UnityEngine.LightmapsMode.Single : UnityEngine.LightmapsMode.Dual;
	}

	//searchingScene Object
	//////////////////////////////////////////////////////////////////
	IEnumerator LoadSceneIm(DMSimpleJSON.JSONClass json, bool checkInScene) {
		// Lightmaps and the whole object tree are built synchronously, with one frame yielded
		// after each stage. With checkInScene, the coroutine then polls once per frame until each
		// root entry's name is found; a leading slash makes GameObject.Find match only parentless
		// objects. IsLoding is cleared only after loadEnd returns, so the callback still sees it
		// as true.
		if(json["lightMap"].Count > 0) {
			LoadSceneLightMapIm(json);
		}
		yield return null;
		
		if(json.ContainsKey("childs")) {
			LoadSceneAssetIm(null, json["childs"].AsArray);
		}
		yield return null;

		// With checkInScene false, IsComplete starts true and the wait is skipped.
		bool IsComplete = !checkInScene;
		while(IsComplete == false) {
			IsComplete = true;
			foreach (DMSimpleJSON.JSONNode sceneRootObj in json["childs"].Childs) {
				if(GameObject.Find("/" + (string)sceneRootObj["name"]) == null) {
					Debug.Log("Not Found" + (string)sceneRootObj["name"]);
					IsComplete = false;
					break;
				}
			}
			yield return null;
		}

		RenderSettings.ambientLight = DMData.Json2Color(json["ambient"].AsArray);
		SetSkyBox(json);

		if(loadEnd != null) {
			loadEnd();
		}
		IsLoding = false;
	}

	/// <summary>
	/// Depth-first and all in one frame. When LoadAsset returns null, the entry's children are
	/// skipped, since childIndex entries need a parent.
	/// </summary>
	void LoadSceneAssetIm(Transform parent, DMSimpleJSON.JSONArray childs) {
		foreach (DMSimpleJSON.JSONNode asset in childs.Childs) {
			Transform tm = LoadAsset(parent, asset.AsObject);
			if(asset.AsObject.ContainsKey("childs") && tm != null) {
				LoadSceneAssetIm(tm, asset["childs"].AsArray);
			}
		}
	}

	/// <summary>
	/// Builds one LightmapData per lightMap entry. Far and Near are optional texture GUIDs, and an
	/// empty one leaves that slot unset.
	/// </summary>
	void LoadSceneLightMapIm(DMSimpleJSON.JSONClass json) {
		DMSimpleJSON.JSONArray lightMap = json["lightMap"].AsArray;
		LightmapData[] light = new LightmapData[lightMap.Count];
		DMAssetManager assetMng = DMAssetManager.instance;
		bool IsStremingTexture = DMMaterial.IsStremingTexture;
		// The global streaming flag is off for these texture loads and restored to its earlier
		// value afterwards.
		DMMaterial.IsStremingTexture = false;
		
		for(int i = 0 ; i < lightMap.Count ; i++) {
			string farFile = (string)lightMap[i]["Far"];
			string nearFile = (string)lightMap[i]["Near"];
			light[i] = new LightmapData();
			
			if(!string.IsNullOrEmpty(farFile)) {
				DMTexture tex = assetMng.LoadAssetFromGUID<DMTexture>(farFile);
				sceneMaps.Add(tex);
				light[i].lightmapFar = tex.texture as Texture2D;
			}
			if(!string.IsNullOrEmpty(nearFile)) {
				DMTexture tex = assetMng.LoadAssetFromGUID<DMTexture>(nearFile);
				sceneMaps.Add(tex);
				light[i].lightmapNear = tex.texture as Texture2D;
			}
		}
		DMMaterial.IsStremingTexture = IsStremingTexture;
		LightmapSettings.lightmapsMode = json["lightMapMode"] == (string)"Single" ? UnityEngine.LightmapsMode.Single : UnityEngine.LightmapsMode.Dual;
		LightmapSettings.lightmaps = light;
	}
//////////////////////////////////////////////////////////////////

//////////////// << static function
	static public void AddLoadOnScene(string guid) {       //AssetBundle UnLoad()
		// GUIDs exempted by DontDestroyOnScene are never tracked. Duplicates are skipped, so each
		// GUID reaches RemoveAssetBundle once.
		if(dontDestroyObjects.Contains(guid)) { return;}
		if(!sceneObjects.Contains(guid)) {
			sceneObjects.Add(guid);
		}
	}

	/// <summary>
	/// Queued objects are destroyed first. Then the bundles of every tracked scene GUID are removed
	/// in one call and the per-scene lists are emptied, while dontDestroyObjects is left intact.
	/// </summary>
	static public void DestroyLoadOnScene() {
		foreach(UnityEngine.Object go in destroyObjects) {
			Destroy(go);
		}
		destroyObjects.Clear();

		DMAssetManager.instance.RemoveAssetBundle(sceneObjects.ToArray());
		sceneObjects.Clear();
		sceneMaps.Clear();
	}

	static public void AddDestroyOnScene(UnityEngine.Object go) {
		if(!destroyObjects.Contains(go)) {
			destroyObjects.Add(go);
		}
	}

	/// <summary>
	/// Looks for a DMGameObject on a GameObject, or on a component whose class derives directly
	/// from MonoBehaviour. If one is found, its GameObject persists and its GUID moves to
	/// dontDestroyObjects, so its bundle survives DestroyLoadOnScene. Otherwise only
	/// DontDestroyOnLoad is applied.
	/// </summary>
	static public void DontDestroyOnScene(UnityEngine.Object go) {
		DMGameObject dgo = null;
		if(go.GetType() == typeof(GameObject))
			 dgo = (go as GameObject).GetComponent<DMGameObject>();
		if(go.GetType().BaseType == typeof(MonoBehaviour))
			dgo = (go as MonoBehaviour).GetComponent<DMGameObject>();
		
		if(!dgo) {
			DontDestroyOnLoad(go);
		} else {
			DontDestroyOnLoad(dgo.gameObject);
			sceneObjects.Remove(dgo.guid);
			if(!dontDestroyObjects.Contains(dgo.guid)) {
				dontDestroyObjects.Add(dgo.guid);
			}
		}
	}

	static public void DontDestroyOnScene(string guid) {
		sceneObjects.Remove(guid);
		if(!dontDestroyObjects.Contains(guid)) {
			dontDestroyObjects.Add(guid);
		}
	}

	//Destroy() Release AssetBundle;
	static public void DestroyOnScene(GameObject go) {
		// For objects carrying DMGameObject, Release runs before Destroy.
		if(go == null)	return;
		DMGameObject dgo = go.GetComponent<DMGameObject>();
		if(dgo) {
			dgo.Release();
		}
		Destroy(go);
	}

	/// <summary>
	/// A DMGameObject is released after the delay by a coroutine on the static instance, so some
	/// DMScene must have run Awake first.
	/// </summary>
	static public void DestroyOnScene(GameObject go, float delay) {
		DMGameObject dgo = go.GetComponent<DMGameObject>();
		if(!dgo) {
			Destroy(go, delay);
			return;
		}

		instance.StartCoroutine(instance.DestroyDGO(dgo, delay));
	}

	IEnumerator DestroyDGO(DMGameObject dgo, float delay) {
		yield return new WaitForSeconds(delay);
		dgo.Release();
		Destroy(dgo.gameObject);
	}

	//AssetMapping decrese with AssetBundle UnLoad()
	static public GameObject InstantiateOnScene(GameObject go) {
		// Objects without DMGameObject go through FB2Resources.resource, which creates DMResource
		// if none exists.
		DMGameObject assetObj = go.GetComponent<DMGameObject>();
		if(!assetObj) {
			return FB2Resources.resource.Initialize<GameObject>(go);
		}
		return DMGameObject.Instantiate(assetObj).gameObject;
	}

	//AssetMapping decrese with AssetBundle UnLoad()
	static public GameObject InstantiateOnScene(GameObject go, DMInstantiate ins) {
		// Without DMGameObject, the copy is made by DMResource.instance, then parented, placed and
		// scaled from ins.
		DMGameObject assetObj = go.GetComponent<DMGameObject>();
		if(assetObj) {
			return DMGameObject.Instantiate(assetObj, ins).gameObject;
		}

		go = DMResource.instance.Initialize<GameObject>(go);
		DMTransform.SetChild(ins.parent, go.transform, ins.coor, ins.angle);
		go.transform.localScale = ins.scale;
		return go;
	}
	
	static public GameObject InstantiateOnScene(GameObject go, Vector3 coor, Quaternion angle) {
		DMGameObject assetObj = go.GetComponent<DMGameObject>();
		if(assetObj) {
			return DMGameObject.Instantiate(assetObj, coor, angle).gameObject;
		}
		return Instantiate(go, coor, angle) as GameObject;
	}
}
