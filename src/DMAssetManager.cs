/*
 * Loads assets by path or guid from an asset list, a JSON object whose entries hold a guid and a
 * type, and wraps each result in a DMObject subclass. Guids listed in
 * DMPatchManager.PatchDB.isPatch are read from files named by guid under the persistent data path;
 * all others are read from TextAssets in Resources. Path lookups first try a language variant of
 * the path (language_code, then languageDefault_code, then the plain path). Loaded objects are
 * reference-counted through AddAssetObject and DeleteAssetObject. When a count reaches zero, the
 * bundle for that guid is queued, and Update unloads it on a later frame unless a reference was
 * added again in the meantime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DMSimpleJSON;
using System.IO;

public class DMAssetManager :MonoBehaviour
{
	/// <summary>
	/// Holds the first object added for a guid and the number of AddAssetObject calls not yet
	/// matched by DeleteAssetObject; the count starts at 0 and is raised straight after creation.
	/// </summary>
	public class DMAssetRef
	{
		public UnityEngine.Object obj;
		public int refCount;
		public DMAssetRef(UnityEngine.Object obj)
		{
			this.obj = obj;
		}
	}

	/// <summary>
	/// A pending request to put the texture of guid into material property prop; it stays in
	/// dmStremingTex until Update or ImmLoadStremingTex handles it.
	/// </summary>
	public class DMStremingTexture
	{
		public DMMaterial mat;
		public string prop;
		public string guid;
		public DMStremingTexture(DMMaterial mat,string prop,string guid)
		{
			this.mat = mat;
			this.prop = prop;
			this.guid = guid;
		}
	}

	/// <summary>
	/// Example: for "ui/title.png" the lookup tries "ui/title" + language_code + ".png", then
	/// "ui/title_en.png", then "ui/title.png"; while language_code is empty, the first try is the
	/// plain path.
	/// </summary>
	public static string language_code = String.Empty;
	public static string languageDefault_code = "_en";
	public static DMAssetManager instance;

	/// <summary>
	/// Maps each guid to its key in assetInfos; scene entries are left out, so IsGuid and
	/// GetAssetPath miss their guids.
	/// </summary>
	Dictionary<string,string> assetGuid2Path = new Dictionary<string,string>();
	/// <summary>
	/// Guids whose reference count reached zero while their bundle was held; Update unloads them.
	/// </summary>
	List<string> assetBundleDel = new List<string>();
	/// <summary>
	/// Bundles kept loaded per guid, so later loads reuse them instead of loading from bytes again.
	/// </summary>
	Dictionary<string,AssetBundle> assetBundleDic = new Dictionary<string, AssetBundle>();
	private Dictionary<string,DMAssetRef> assetRefs = new Dictionary<string,DMAssetRef>();   //GUID⇒DMAssetRef
	private Dictionary<UnityEngine.Object,string> assetRefMainObjs = new Dictionary<UnityEngine.Object,string>();			  //Object⇒GUID
	private List<DMStremingTexture> dmStremingTex = new List<DMStremingTexture>();
	private string assetDirectory;
	private List<DMObject> releaseList = new List<DMObject>();
	private DMSimpleJSON.JSONClass assetInfos;

	bool IsUnload;

	void Awake()
	{
		//バックグラウンドでアセットの読み込みを行う
		Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
		instance = this;
		// The trailing separator lets a guid be appended directly to form a file path.
		assetDirectory = DMString.persistentDataPath + Path.DirectorySeparatorChar;
		Build(false);
	}

	public DMSimpleJSON.JSONClass GetAssetInfos()
	{
		return assetInfos;
	}

	public void ReBuild(bool isLocal)
	{
		assetInfos = null;
		assetGuid2Path.Clear();
		Build(isLocal);
	}

	private void Build(bool isLocal)
	{
		// Outside a local build, the downloaded list in persistent data is tried first; ReBuild
		// clears assetInfos so that this read runs again.
		if(isLocal == false && assetInfos == null)
		{
			string jsonAssets = DMFile.ReadAllText(assetDirectory + "DMAssetList.json");
			if(jsonAssets != null)
			{
				assetInfos = JSONNode.Parse(jsonAssets).AsObject;
			}
		}
		
		// Falls back to the list in Resources. If there is none, an empty list is used and the
		// guid map stays empty, so every lookup misses.
		if(assetInfos == null)
		{
			TextAsset resJson = Resources.Load<TextAsset>("assets/DMAssetList");
			if(resJson != null)
			{
				assetInfos = JSONNode.Parse(resJson.text).AsObject;
			}
			
			if(assetInfos == null)
			{
				assetInfos = new JSONClass();
				return;
			}
		}

		foreach(KeyValuePair<string,JSONNode> node in assetInfos.AsObject.Dict)
		{
			JSONNode v = node.Value;
			if(v["type"]=="scene")
			{continue;}
			// If two entries share a guid, the later one in iteration order wins.
			assetGuid2Path [v["guid"]] = node.Key;
		}
	}

	public T LoadAsset<T>(string fullPath) where T : class
	{
		return _LoadAsset<T>(fullPath);
	}

	public T LoadAssetFromGUID<T>(string guid) where T : class
	{
		return _LoadAssetFromGUID<T>(guid);
	}
	
	public DMSimpleJSON.JSONNode LoadAssetJson(string guid)
	{
		return _LoadAssetJson(guid);
	}

	public bool IsAsset(string path)
	{
		return assetInfos.ContainsKey(path.ToLower());
	}

	public bool IsGuid(string guid)
	{
		return assetGuid2Path.ContainsKey(guid);
	}

	private T _LoadAsset<T>(string fullPath) where T : class
	{
		if(string.IsNullOrEmpty(fullPath))
		{
			Debug.Log("LoadAsset ContainsKey Error:" + fullPath);
			return null;
		}
		if(assetInfos == null)
		{
			Debug.Log("LoadAsset ContainsKey Error:" + fullPath);
			return null;
		}

		// A path with no '.' has no extension, so the whole path is the base.
		fullPath = fullPath.ToLower();
		int extsIdx = fullPath.LastIndexOf('.');
		if(extsIdx == -1)extsIdx = fullPath.Length;
		// Example: "ui/title.png" splits into base "ui/title" and extension ".png".
		string fullPathBase = fullPath.Substring(0,extsIdx);
		string ext = fullPath.Substring(extsIdx);

		string fullPath_variation = string.Format("{0}{1}{2}",fullPathBase,language_code,ext);
		if(!assetInfos.ContainsKey(fullPath_variation))
		{
			fullPath_variation = string.Format("{0}{1}{2}",fullPathBase,languageDefault_code,ext);
		}
		//バリエーションがない場合は原本リソース
		if(!assetInfos.ContainsKey(fullPath_variation))
		{
			fullPath_variation = fullPath;
			// A path found in no form returns null without logging.
			if(!assetInfos.ContainsKey(fullPath_variation))return null;
		}

		JSONClass jc = (JSONClass)assetInfos[fullPath_variation];
		// Loads directly by guid, so the variant step in the single-argument overload is not
		// applied a second time.
		return _LoadAssetFromGUID<T>(assetDirectory,jc["guid"].Value);
	}

	private T _LoadAssetFromGUID<T>(string guid) where T : class
	{
		//バリエーションチェック----
		string assetPath = GetAssetPath(guid);
		// For an unknown guid, GetAssetPath logs an error and returns null, and the guid is then
		// loaded as given.
		if(!string.IsNullOrEmpty(assetPath))
		{
			int extsIdx = assetPath.LastIndexOf('.');
			// A path with no extension tries no variants.
			if(extsIdx == -1)return _LoadAssetFromGUID<T>(assetDirectory,guid);

			string fullPathBase = assetPath.Substring(0,extsIdx);
			string ext = assetPath.Substring(extsIdx);
			assetPath = string.Format("{0}{1}{2}",fullPathBase,language_code,ext);
			if(!assetInfos.ContainsKey(assetPath))
			{
				assetPath = string.Format("{0}{1}{2}",fullPathBase,languageDefault_code,ext);
			}
			// If a variant entry exists, its guid replaces the one passed in.
			if(assetInfos.ContainsKey(assetPath))
			{
				guid = assetInfos[assetPath]["guid"].Value;
			}
		}
		//-----variation
		return _LoadAssetFromGUID<T>(assetDirectory,guid);
	}

	private T _LoadAssetFromGUID<T>(string assetPath,string guid) where T : class
	{
		// Here assetPath is the asset directory; patched files are found at assetPath + guid.
		object assetObj = null;

		try
		{
			//一度読んだものは同じIDなので読み込まない
			if(assetRefs.ContainsKey(guid))
			{
				// A cached object is still wrapped again below, so each call returns a new wrapper
				// around the same object.
				assetObj = assetRefs[guid].obj;
			}
			else
			{
				//true no bundle
				bool isPatch = DMPatchManager.PatchDB.isPatch.ContainsKey(guid);

				//check type
				if(typeof(T) == typeof(string))
				{
					// Text is returned directly and is never cached or wrapped.
					return isPatch ? DMFileSecret.ReadAllText(assetPath + guid,guid) as T :  ReadResoucesAllText(guid) as T;
				}
				else if(typeof(T) == typeof(DMMeshSkin) || typeof(T) == typeof(DMGif))
				{
					// Mesh skins and GIFs are built from raw bytes without a bundle. A DMGif built
					// here matches none of the wrapper types below and is returned as is.
					byte[] bytes = isPatch ? DMFileSecret.ReadAllBytes(assetPath + guid,guid) : ReadResoucesAllBytes(guid);
					
					BinaryReader br = new BinaryReader(new System.IO.MemoryStream(bytes));
					if(typeof(T) == typeof(DMGif))
					{
						assetObj = new DMGif(guid,new DMGif.DMStream(br.BaseStream as System.IO.MemoryStream));
					}
					else
					{
						assetObj = new DMMeshSkin.MeshSkinList(br);
					}
				}
				else
				{
					byte[] bytes = isPatch ? DMFileSecret.ReadAllBytes(assetPath + guid,guid) : ReadResoucesAllBytes(guid);

					// A bundle still waiting for Update to unload it is taken again, not loaded twice.
					AssetBundle bundle = assetBundleDic.ContainsKey(guid) ? assetBundleDic[guid] : AssetBundle.LoadFromMemory(bytes);
					if(bundle == null)
					{
						Debug.Log("LoadAsset Error:" + guid);
						return null;
					}
					
					// DMAssetObject loads the GameObject named by the guid; every other type uses
					// the bundle's main asset. On failure the bundle is unloaded together with its
					// loaded objects.
					if(typeof(T) == typeof(DMAssetObject))
					{
						assetObj = bundle.LoadAsset(guid) as GameObject;
						if(assetObj == null)
						{
							Debug.Log("LoadAsset Error:" + guid);
							bundle.Unload(true);
							return null;
						}
					}
					else 
					{
						if(bundle.mainAsset == null)
						{
							Debug.Log("LoadAsset Error:" + guid);
							bundle.Unload(true);
							return null;
						}
						
						assetObj = bundle.mainAsset ;
						//check material shader
						if(assetObj.GetType() == typeof(Material))
						{
							Material m = assetObj as Material;
							// Replaces the material's shader with the one of the same name found
							// by Shader.Find.
							m.shader = Shader.Find(m.shader.name);
						}
					}
					// The bundle stays loaded so that later loads and the deferred unload in
					// Update can find it.
					assetBundleDic[guid] = bundle;
				}
			}
	
			// Asking for DMObject wraps any object in a plain DMObject. Otherwise the wrapper is
			// chosen by the object's runtime type, and an object of any other type is returned
			// unwrapped.
			if(typeof(T) == typeof(DMObject))
			{
				assetObj = new DMObject(guid,(UnityEngine.Object)assetObj);
			}
			else
			{
				Type t = assetObj.GetType();
				if(t == typeof(GameObject))
				{
					assetObj =  new DMAssetObject(guid,assetObj as GameObject);
				}
				else if(t == typeof(DMMeshSkin.MeshSkinList))
				{
					assetObj =  new DMMeshSkin(guid,assetObj as DMMeshSkin.MeshSkinList);
				}
				else if(t == typeof(DMGif.DMStream))
				{
					assetObj =  new DMGif(guid,assetObj as DMGif.DMStream);
				}
				else if(t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(Texture3D))
				{
					assetObj =  new DMTexture(guid,assetObj as Texture);
				}
				else if(t == typeof(Material))
				{
					assetObj =  new DMMaterial(guid,assetObj as Material);
				}
				else if(t == typeof(AnimationClip))
				{
					assetObj =  new DMAnimation(guid,assetObj as AnimationClip);
				}
				else if(t == typeof(RuntimeAnimatorController) || t.BaseType == typeof(RuntimeAnimatorController))
				{
					assetObj =  new DMController(guid,assetObj as RuntimeAnimatorController);
				}
			}
		}
		catch(Exception e)
		{
			// After an exception, whatever assetObj held so far is cast and returned, which can be
			// null.
			FB2Resources.assetError = e.StackTrace;
		}

		// Yields null when the wrapper type differs from T; for example, requesting DMTexture for
		// a Material entry gives null.
		return assetObj as T;
	}

	private DMSimpleJSON.JSONNode _LoadAssetJson(string guid)
	{
		try
		{
			//check
			if(!DMPatchManager.PatchDB.isPatch.ContainsKey(guid))
			{
				return JSONNode.Parse(ReadResoucesAllText(guid));
			}

			string path = string.Format("{0}{1}",assetDirectory,guid);

			string assetJson = DMFileSecret.ReadAllText(path,guid);
			if(string.IsNullOrEmpty(assetJson))
			{
				assetJson = DMFile.ReadAllText(path);
				if(string.IsNullOrEmpty(assetJson))
				{
					Debug.Log("LoadAssetJson:" + assetDirectory + guid);
					return null;
				}
			}
	
		return JSONNode.Parse(assetJson);
		}
	catch(Exception e)
		{
		FB2Resources.assetError = e.StackTrace;
	}
	return null;
}

	
	string ReadResoucesAllText(string guid)
	{
		try
		{
			// Example: guid "abc.json" loads "Assets/abc_json". Any other guid takes its type from
			// the asset list and has its dots replaced by underscores, so guid "x.y" with type t
			// loads "Assets/x_y_t". An unknown guid throws inside the try and returns null.
			int extsIdx = guid.LastIndexOf(".json");
			string type;
			if(extsIdx != -1)
			{
				type = "json";
				guid = guid.Substring(0,extsIdx);
			}
			else
			{
				type = assetInfos[assetGuid2Path[guid]]["type"].Value;
				guid = guid.Replace(".","_");
			}
		TextAsset json = (TextAsset)Resources.Load(string.Format("Assets/{0}_{1}",guid,type), typeof(TextAsset));
		if(json == null)return null;

		// Compressed text is tried first; if it does not decompress, the TextAsset's text is
		// returned.
		string res = DMFile.ReadUncompressAllText(json.bytes);
		if(res != null)return res;
		
		return json.text;
		}
		catch(Exception e)
		{
		FB2Resources.assetError = e.StackTrace;
	}
	return null;
	}

	byte[] ReadResoucesAllBytes(string guid)
	{
		try{
		// Uses the same Resources naming as text without the ".json" case, and the bytes always go
		// through DMFile.Uncompress.
		string type = assetInfos[assetGuid2Path[guid]]["type"].Value;
		guid = guid.Replace(".","_");
		
		TextAsset json = (TextAsset)Resources.Load(string.Format("Assets/{0}_{1}",guid,type), typeof(TextAsset));
		if(json == null)return null;

		return DMFile.Uncompress(json.bytes);
	}
	catch(Exception e)
	{
			FB2Resources.assetError = e.StackTrace;
		}
		return null;
	}

	public string GetAssetPath(string guid)
	{
		if(string.IsNullOrEmpty(guid))
		{
			Debug.LogError("GetAssetPath:" + guid);
			return null;
		}

		if(assetGuid2Path.ContainsKey(guid))
		{
			return assetGuid2Path[guid];
		}
		Debug.LogError("GetAssetPath:" + guid);
		return null;
	}

	public string GetAssetGUID(string path)
	{
		if(string.IsNullOrEmpty(path))return null;
		
		path = path.ToLower();
		if(assetInfos.ContainsKey(path))
		{
			JSONClass jc = (JSONClass)assetInfos[path];
			return jc["guid"];
		}
		return null;
	}

	private JSONClass GetAssetInfoFromGUID(string guid)
	{
		JSONClass jc = (JSONClass)assetInfos[assetGuid2Path[guid]];
		return jc;
	}

	public string GetRefGUID(UnityEngine.Object obj)
	{
		if(obj == null)return null;
		// Only non-GameObject objects are recorded in this map, so a GameObject always gives null.
		return assetRefMainObjs.ContainsKey(obj) ? assetRefMainObjs[obj] : null;
	}

	public void AddAssetObject(string guid,UnityEngine.Object obj)
	{
		// Guids missing from the map, scene guids included, are neither cached nor counted.
		if(string.IsNullOrEmpty(guid) || !assetGuid2Path.ContainsKey(guid))
		{return;}
		if(!assetRefs.ContainsKey(guid))
		{
			// Only the first add stores obj; later adds just raise the count.
			assetRefs[guid] = new DMAssetRef(obj);
		}
		//usecount
		assetRefs[guid].refCount++;

		// GameObjects are reported to DMScene.AddLoadOnScene on every add instead of entering the
		// object-to-guid map.
		if(obj.GetType() != typeof(GameObject))
		{
			assetRefMainObjs[obj] = guid;
		}
		else
		{
			DMScene.AddLoadOnScene(guid);
		}
	}
	
	public void DeleteAssetObject(string guid,UnityEngine.Object obj)
	{
		if(obj)
		{
			//id delete
			if(assetRefMainObjs.ContainsKey(obj))
			{
				assetRefMainObjs.Remove(obj);
			}
		}

		//file delete
		if(!assetRefs.ContainsKey(guid))return;

		DMAssetRef assetRef = assetRefs[guid];
		// Example: two adds then two deletes move the count 2, 1, 0, and the second delete removes
		// the entry. Its bundle is only queued, so a load in the same frame can still reuse it. A
		// further delete finds no entry and returns early.
		if(--assetRef.refCount == 0)
		{
			//dic
			assetRefs.Remove(guid);
			if(assetBundleDic.ContainsKey(guid))
			{
				assetBundleDel.Add(guid);
			}
		}
	}
	
	public T GetAssetObject<T>(string guid) where T : class
	{
		if(assetRefs.ContainsKey(guid))
		{
			// Returns the cached raw object, not a wrapper.
			return assetRefs[guid].obj as T;
		}
		else
		{
			return null;
		}
	}

	void Update()
	{
		try
		{
			if(releaseList.Count > 0)
			{
				// Iterates over a copy because each entry is removed from the list inside the
				// loop.
				foreach(DMObject o in releaseList.ToArray())
				{
					releaseList.Remove(o);
					o.ReleaseObject();
				}
			}
			
			if(dmStremingTex.Count > 0)
			{
				// Only one streaming texture is loaded per frame, oldest first.
				ImmLoadStremingTex(dmStremingTex[0]);
			}
		}
		catch(Exception e){Debug.Log(e.Message);}
		if(assetBundleDel.Count > 0)
		{
			// RemoveAssetBundle unloads the queued bundles that no reference took again; the loop
			// below drops the rest from the queue.
			RemoveAssetBundle(assetBundleDel.FindAll(guid => !assetRefs.ContainsKey(guid)).ToArray());

			foreach(string guid in assetBundleDel.ToArray())
			{
				assetBundleDel.Remove(guid);
				if(!assetBundleDic.ContainsKey(guid))continue;
				if(assetRefs.ContainsKey(guid))continue;
				assetBundleDic[guid].Unload(true);
				assetBundleDic.Remove(guid);
			}
		}
		else if(IsUnload)
		{
			IsUnload = false;
		}
	}

	public void RemoveAssetBundle(string[] guids)
	{
		// Unloads each held bundle regardless of its count and drops its cached reference, so a
		// later load rebuilds it from bytes.
		foreach(string guid in guids)
		{
			//削除リストから削除
			assetBundleDel.Remove(guid);
			if(!assetBundleDic.ContainsKey(guid))continue;

				IsUnload = true;
				assetBundleDic[guid].Unload(true);
				assetBundleDic.Remove(guid);
				assetRefs.Remove(guid);
		}
	}

	//Updateでフレーム更新した際に、1つずつ読み込む
	public void ImmLoadStremingTex(DMStremingTexture stTex)
	{
		// A request already handled or removed by DelStremingTex is not in the list, so nothing is
		// loaded for it.
		if(!dmStremingTex.Remove(stTex))return;

		// Loads by path, so language variants apply.
		DMTexture tex = LoadAsset<DMTexture>(assetGuid2Path[stTex.guid]);
		stTex.mat.SetTexture(stTex.prop,tex);
	}
	
	public DMStremingTexture AddStremingTex(DMMaterial mat,string prop,string guid)
	{
		// Each call queues a separate request, even for the same material and property; the
		// returned object is the handle for DelStremingTex and IsStremingTex.
		DMStremingTexture stTex = new DMStremingTexture(mat,prop,guid);
		dmStremingTex.Add(stTex);
		return stTex;
	}

	public void DelStremingTex(DMStremingTexture stremingTex)
	{
		dmStremingTex.Remove(stremingTex);
	}

	public bool IsStremingTex(DMStremingTexture stremingTex)
	{
		return dmStremingTex.Contains(stremingTex);
	}

	public int GetStremingCount()
	{
		return dmStremingTex!= null ? dmStremingTex.Count : 0;
	}
	
	public void AddReleaseList(DMObject obj)
	{
		// Null and duplicate objects are ignored; ReleaseObject runs on the next Update.
		if(obj != null && !releaseList.Contains(obj))
		releaseList.Add(obj);
	}
}
