/*
 * Gives lazy static access to the native, Google Play and AI singletons, instantiating the
 * DMNative prefab when DMNative has no instance. SendP2P holds the current send target. Awake
 * defaults it to the native sender and keeps this object across scenes.
 */
using UnityEngine;

public class FB2Native : MonoBehaviour {
	static public DMDelagate.CallbackJson SendP2P = null;
	static public DMNative native {
		get{
			if(DMNative.instance == null) {InitNative();}
			return DMNative.instance;
		}
	}

	static public DMGooglePlay gpa {
		get {
			if(DMGooglePlay.instance == null) { InitNative(); }
			return DMGooglePlay.instance;
		}
	}

	static public AiP2P ai {
		get {
			if(AiP2P.instance == null) { InitNative(); }
			return AiP2P.instance;
		}
	}

	static public void InitNative() {
		if(DMNative.instance != null) return;

		GameObject pref = Resources.Load<GameObject>("DMNative");
		GameObject ins = Instantiate(pref) as GameObject;
		ins.name = pref.name;
	}

	void Awake() {
		if(SendP2P == null) {
			SendP2P = native.SendNative;
		}

		DMScene.DontDestroyOnScene(gameObject);
	}

	public void SetP2PSendNative() {
		SendP2P = native.SendNative;
	}

	public void SetP2PSendAI() {
		// A root-level object named ai takes priority over the AiP2P singleton as the receiver.
		GameObject aiObj = GameObject.Find("/ai");
		if(aiObj == null) {
			SendP2P = ai.RecvJson;
		} else {
			SendP2P = aiObj.GetComponent<AiPlayMaker>().RecvJson;
		}
	}
}
