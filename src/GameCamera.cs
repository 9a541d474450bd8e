/*
 * Singleton for the main game camera and its child camera "GameCamera". While enabled, OnPreCull
 * copies this camera's field of view to the child and zeroes the child's local position and
 * rotation before each cull. Awake disables the component, so this sync runs only after
 * SetCloneTransform(true). MakeRenderTexture builds one render texture per side: it calls
 * DMCamera.SetSpawnCamera with cameraHitter, then with cameraPitcher, and keeps what
 * DMRenderTarget.BuildTargetTexture returns each time. SetRenderTexture later picks one of them by
 * the game table's isHitter flag. OnDestroy releases both textures.
 */
using UnityEngine;
using static DMDelagate;
public class GameCamera : MonoBehaviour {

	private  static GameCamera _instance = null;
	public static GameCamera instance {
		get {
			return _instance;
		}
	}

    public Camera cameraHitter = null;
    public Camera cameraPitcher = null;

    Camera              cameraCloneChild = null;
    Transform         tmCloneChild = null;
    Camera              thisCamera = null;

    RenderTexture       hitterRenderTex = null;
    RenderTexture       pitcherRenderTex = null;

	void Awake () {

		_instance = this;

		cameraCloneChild    = transform.Find("GameCamera").GetComponent<Camera>();
		tmCloneChild        = cameraCloneChild.transform;

		thisCamera = GetComponent<Camera>();

		// Starts disabled so OnPreCull is not called until SetCloneTransform enables it.
		enabled = false;
	}
	public void GetHitterCamera(string storeName)
    {
        // Stores the camera object in the named FSM GameObject variable so PlayMaker states can
        // read it.
        GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject(storeName).Value = cameraHitter.gameObject;
    }

	public void GetPitcherCamera(string storeName)
    {
        GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject(storeName).Value = cameraPitcher.gameObject;
    }

    void OnDestroy()
    {
        if(hitterRenderTex)
            hitterRenderTex.Release();
        if(pitcherRenderTex)
            pitcherRenderTex.Release();
        hitterRenderTex = null;
        pitcherRenderTex = null;
    }
    
    void OnPreCull()
    {
        cameraCloneChild.fieldOfView = thisCamera.fieldOfView;
        tmCloneChild.localPosition  = Vector3.zero;
        tmCloneChild.localRotation  = Quaternion.identity;
    }

    public void SetCloneTransform(bool IsEnable)
    {
		// Syncs the child once right away, even when the call disables the per-frame sync.
		OnPreCull();
        enabled = IsEnable;
    }

	public void MakeRenderTexture()
    {
        // Position and field of view are saved here and restored after both texture passes, so the
        // camera ends where it started.
        Vector3 vCameraPosition = transform.position;
        float   fieldOfView = thisCamera.fieldOfView;
			DMCamera.SetSpawnCamera(thisCamera, cameraHitter);
            hitterRenderTex = DMRenderTarget.BuildTargetTexture(thisCamera);
			
            DMCamera.SetSpawnCamera(thisCamera, cameraPitcher);
            pitcherRenderTex = DMRenderTarget.BuildTargetTexture(thisCamera);

			thisCamera.fieldOfView = fieldOfView;

		transform.position  = vCameraPosition;
        DMRenderTarget      renderTarget = GetComponent<DMRenderTarget>();
        renderTarget.Init();
		// The DMRenderTarget's own camera object is switched off after Init.
		renderTarget.targetCamera.gameObject.SetActive(false);
    }
    public void SetRenderTexture()
    {
		DMRenderTarget	renderTarget = GetComponent<DMRenderTarget>();
        // Picks the hitter texture when game.isHitter is true, otherwise the pitcher texture. Both
        // are null until MakeRenderTexture has run.
        renderTarget.SetTargetTextureFromRenderTex(Tables.rootJson["game"]["isHitter"].AsBool ?
			hitterRenderTex : pitcherRenderTex);
    }

}
