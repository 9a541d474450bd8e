using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

/// <summary>
/// Wraps a Material and the DMTextures bound to it. A material loaded by GUID reads its texture
/// list from its asset JSON ({"textures":{"_MainTex":"texture guid",...}}); while
/// IsStremingTexture is on, those textures are loaded later, one per frame, by DMAssetManager.
/// </summary>
public class DMMaterial : DMObject
{
	public static bool IsStremingTexture = true;
	/// <summary>
	/// Pairs of (texture file name, replacement texture GUID), used while materials are built.
	/// </summary>
	public static List<string> replaceTexture = new List<string>();

	private Dictionary<string, DMTexture> textures = new Dictionary<string, DMTexture>();

	public DMMaterial(Material mat) : base(mat)
	{
	}

	public DMMaterial(string guid, Material mat) : base(guid, mat)
	{
		JSONNode json = DMAssetManager.instance.LoadAssetJson(guid + ".json");
		if(json == null)
			return;
		foreach(KeyValuePair<string, JSONNode> pair in json["textures"].AsObject.Dict)
		{
			LoadTexture(pair.Key, pair.Value.Value);
		}
	}

	public DMMaterial(DMMaterial src) : base(new Material(src.material))
	{
		foreach(KeyValuePair<string, DMTexture> pair in src.textures)
		{
			SetTexture(pair.Key, pair.Value);
		}
	}

	public Material material
	{
		get { return mainObj as Material; }
	}

	public DMTexture mainTexture
	{
		get { return textures.ContainsKey("_MainTex") ? textures["_MainTex"] : (material == null || material.mainTexture == null ? null : new DMTexture(material.mainTexture)); }
		set { SetTexture("_MainTex", value); }
	}

	public void SetTexture(string prop, DMTexture tex)
	{
		textures[prop] = tex;
		material.SetTexture(prop, tex == null ? null : tex.texture);
	}

	/// <summary>
	/// Loads a texture into a property, swapped for its replacement when replaceTexture names its
	/// file, and deferred while IsStremingTexture is on.
	/// </summary>
	public void LoadTexture(string prop, string texGuid)
	{
		DMAssetManager assetMng = DMAssetManager.instance;
		string path = assetMng.GetAssetPath(texGuid);
		if(path != null)
		{
			int index = replaceTexture.IndexOf(System.IO.Path.GetFileName(path));
			if(index >= 0 && index % 2 == 0 && index + 1 < replaceTexture.Count)
			{
				texGuid = replaceTexture[index + 1];
			}
		}
		if(IsStremingTexture)
		{
			assetMng.AddStremingTex(this, prop, texGuid);
		}
		else
		{
			SetTexture(prop, assetMng.LoadAssetFromGUID<DMTexture>(texGuid));
		}
	}
}
