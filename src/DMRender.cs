/*
 * A Unity component, reached through a singleton that is found in the scene or spawned on demand,
 * swaps materials and shaders on renderers. Two inspector arrays of key/value pairs become
 * name-to-material lookups on first use: one by key for replacing a renderer's material while
 * keeping its main texture, the other matched against shader names for recoloring and for copying
 * toon-shading textures. Other methods walk every scene renderer, or the trail renderers under an
 * object, to reassign shaders.
 */
using UnityEngine;
using System.Collections.Generic;

public class DMRender : MonoBehaviour {
	public static DMRender _instance = null;
	public Dictionary<string,Material> sceneMaterialKeys {
		get {
			// Built once on first access, so later edits to sceneMaterials are not picked up;
			// duplicate keys keep the last entry, and values that are not a Material are stored as
			// null.
			if (_sceneMaterialKeys == null) {
				_sceneMaterialKeys = new Dictionary<string, Material> ();
				foreach (DMKeyObject2 scenes in sceneMaterials) {
					_sceneMaterialKeys [scenes.key] = scenes.val as Material;
				}
			}
			return _sceneMaterialKeys;
		}
	}

	public Dictionary<string,Material> keyMaterialKeys {
		get {
			if (_keyMaterialKeys == null) {
				_keyMaterialKeys = new Dictionary<string, Material> ();
				foreach (DMKeyObject2 key in keyMaterials) {
					_keyMaterialKeys [key.key] = key.val as Material;
				}
			}
			return _keyMaterialKeys;
		}
	}

	public void SetKeyMaterial(Renderer rnr, string keyMaterial) {
		// An unknown key, or one whose value is null, is a silent no-op; only a null renderer is
		// logged.
		if (!keyMaterialKeys.ContainsKey (keyMaterial) || keyMaterialKeys [keyMaterial] == null) {
			return;
		}
		if (rnr == null) {
			Debug.LogError ("SetKeyMaterial:" + keyMaterial);
			return;
		}
		rnr.material = CopyMaterialButMainTexture (keyMaterialKeys [keyMaterial], rnr.material);
	}

	public void SetKeyMaterial(DMGameObject dmObj, string keyMaterial) {
		if (dmObj == null || !keyMaterialKeys.ContainsKey (keyMaterial) || keyMaterialKeys [keyMaterial] == null) {
			return;
		}
		dmObj.material = CopyMaterialButMainTexture (new DMMaterial(keyMaterialKeys [keyMaterial]), dmObj.material);
	}

	public static DMRender instance{
		get{ 
			// Falls back to spawning the "DMRender" prefab from Resources; Awake also overwrites
			// _instance, so the most recently awakened component wins.
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<DMRender> ();
				if(_instance == null){
					_instance = (Instantiate(Resources.Load<GameObject>("DMRender")) as GameObject).GetComponent<DMRender>();
				} 
			} 

			return _instance;
		}

	}

	void Awake(){
		_instance = this;
	}

	public Material CopyMaterialButMainTexture(Material src, Material des) {
		// The texture is read before des is replaced, and callers must use the returned material
		// because the argument itself is not modified.
		Texture tex = des.mainTexture;
		des = new Material (src);
		des.mainTexture = tex;
		return des;
	}

	public DMMaterial CopyMaterialButMainTexture(DMMaterial src, DMMaterial des) {
		DMTexture tex = des.mainTexture;
		des = new DMMaterial (src);
		des.mainTexture = tex;
		return des;
	}

	public List<str2str> shaderChanges = new List<str2str>();
	[System.Serializable]
	public class str2str{
		[SerializeField]
		public Object src;
		[SerializeField]
		public Object des;
	}

	public str2str mytest;

	public void ChgGameShader() {
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		foreach (str2str test in shaderChanges) {
			// Duplicate source names keep the last mapping.
			dic [test.src.name] = test.des.name;
		}



		ChangeScene (dic, RenderingPath.Forward);
	}

	public static void ChangeScene (Dictionary<string, string> dic, RenderingPath rp) {
		Renderer[] renderers = GameObject.FindObjectsOfType<Renderer> ();
		foreach (Renderer renderer in renderers) {
			// sharedMaterials is edited, so every renderer sharing a material sees the new shader.
			foreach (Material m in renderer.sharedMaterials) {
				if (m == null) {
					Debug.LogError ("Null Mat:"+renderer.name);
					continue;
				}
				if (dic.ContainsKey(m.shader.name)) {
					m.shader = Shader.Find (dic [m.shader.name]);
				}
			}
		}

		if (Camera.main != null) {
			Camera.main.renderingPath = rp;
		}
	}

	public DMKeyObject2[] sceneMaterials;
	Dictionary<string, Material> _sceneMaterialKeys;
	public DMKeyObject2[] keyMaterials;
	Dictionary<string, Material> _keyMaterialKeys;

	public void SetColorFromShaderString(string str, Color color) {
		foreach (KeyValuePair<string, Material> kvp in sceneMaterialKeys) {
			// Case-insensitive substring match, e.g. "toon" matches a key "MyToonShader".
			if (!kvp.Key.ToLower ().Contains (str.ToLower ())) {
				continue;
			}
			if (kvp.Value == null) {
				Debug.LogError ("Value Error:"+kvp.Key);
				continue;
			}
			kvp.Value.SetColor ("_Color", color);
		}
	}

	public void SetCellTexture(Material[] mat) {
		for (int i = 0; i < mat.Length; i++) {
			if (!sceneMaterialKeys.ContainsKey (mat [i].shader.name)) {
				continue;
			}
			Material tempMat = sceneMaterialKeys [mat [i].shader.name];
			// Only textures the target material actually declares are copied.
			if (mat [i].HasProperty ("_ToonShade")) {
				mat [i].SetTexture ("_ToonShade", tempMat.GetTexture ("_ToonShade"));
			}
			if (mat [i].HasProperty ("_RimLightSampler")) {
				mat [i].SetTexture ("_RimLightSampler", tempMat.GetTexture ("_RimLightSampler"));
			}
		}
	}

	public void SetTrailShader(GameObject go) {
		foreach (TrailRenderer tr in go.GetComponentsInChildren<TrailRenderer>()) {
			foreach (Material mat in tr.materials) {
				// Each trail material is given the shader found under its own current shader name.
				mat.shader = Shader.Find (mat.shader.name);
			}
		}
	}

	Transform lightTM;
}
