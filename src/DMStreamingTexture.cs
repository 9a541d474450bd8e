/*
 * Downloads a texture from a URL with WWW in a coroutine. It hands the texture to a UITexture only
 * if there was no error and the target still exists.
 */
using UnityEngine;
using System.Collections;

//StreamingTexture for WWW
public class DMStreamingTexture : MonoBehaviour {
	
	public static DMStreamingTexture instance = null;
	void Awake() {
		instance = this;
	}

	public void SetTexture(string objectPath, UITexture uiTex) {
		StartCoroutine(LoadStreaming(uiTex, objectPath));
	}

	IEnumerator LoadStreaming(UITexture tex, string path) {
		using(WWW www = new WWW(path)) {
			while(www.isDone == false) {
				yield return www;
			}
			yield return null;
			if(string.IsNullOrEmpty(www.error) && tex != null && tex.gameObject != null) {
				tex.SetDMTexture(new DMTexture(www.texture));
			}
		}
	}
}
