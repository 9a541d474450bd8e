using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;
using HutongGames.PlayMaker;

/// <summary>
/// The extension forms that callers use for helpers of DMData, JsonPlaymaker and the asset
/// wrappers.
/// </summary>
public static class DMExtension
{
	public static int toInt(this string val)
	{
		return DMData.toInt(val);
	}

	public static float toFloat(this string val)
	{
		return DMData.toFloat(val);
	}

	public static JSONNode GetJsonFromKey(this string key, Fsm fsm)
	{
		return JsonPlaymaker.GetJsonFromKey(key, fsm);
	}

	public static string GetStringFromKey(this string key, Fsm fsm)
	{
		return JsonPlaymaker.GetStringFromKey(key, fsm);
	}

	public static JSONArray Vector3toJson(this Vector3 vec3)
	{
		return DMData.Vector3toJson(vec3);
	}

	public static DMGameObject GetGameObject(this GameObject go)
	{
		return go.GetComponent<DMGameObject>();
	}

	static Dictionary<UITexture, DMTexture> shownTextures = new Dictionary<UITexture, DMTexture>();

	/// <summary>
	/// Shows the texture and holds its asset reference while the widget shows it; the texture it
	/// replaces is released.
	/// </summary>
	public static void SetDMTexture(this UITexture uiTex, DMTexture tex)
	{
		DMTexture shown;
		if(shownTextures.TryGetValue(uiTex, out shown) && shown != tex)
		{
			shown.ReleaseObject();
		}
		shownTextures[uiTex] = tex;
		uiTex.mainTexture = tex.texture;
	}
}
