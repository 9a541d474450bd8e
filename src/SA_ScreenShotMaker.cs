using UnityEngine;
using System.Collections;
using System;


public class SA_ScreenShotMaker : SA_Singleton<SA_ScreenShotMaker> {
	
	public Action<Texture2D> OnScreenshotReady; 

	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------
	
	public void GetScreenshot() {
		StartCoroutine(SaveScreenshot());
	}	
	
	
	//--------------------------------------
	// PRIVATE METHODS
	//--------------------------------------
	private IEnumerator SaveScreenshot() {
		// ReadPixels needs the finished frame, so it waits until rendering ends.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		// Full-screen RGB24 texture without alpha or mipmaps.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		// With no listener, the texture is not handed to any caller and is released.
		if(OnScreenshotReady != null)
			OnScreenshotReady(tex);
		else
			Destroy(tex);
	}
	
}
