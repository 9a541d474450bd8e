/*
 * Downloads an image with WWW on a throwaway GameObject. The download raises OnLoad with the
 * texture, or with null on error, then disposes the request and destroys the GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WWWTextureLoader:MonoBehaviour {
	
	string _url;
	public event Action<Texture2D> OnLoad = delegate {};

	public static WWWTextureLoader Create() {
		return new GameObject ("WWWTextureLoader").AddComponent<WWWTextureLoader>();
	}

	public void LoadTexture(string url) {
		_url =url;
		StartCoroutine(LoadCoroutin() );
	}

	IEnumerator LoadCoroutin() {
		WWW www = new WWW(_url);
		yield return www;
		if (www.error == null) {
			OnLoad(www.texture);
		}else
		{
			OnLoad(null);		
		}
		www.Dispose();
		Destroy(gameObject);
	}

	
}
