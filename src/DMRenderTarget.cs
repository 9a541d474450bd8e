/*
 * Captures one frame from this object's camera into a RenderTexture and shows it on a "Screen"
 * quad under the /CameraTarget camera, while the main camera stops drawing. SetTargetTexture
 * enables the component; Update waits for asset streaming to finish plus one frame, captures,
 * applies and disables itself. DistroyTargetTexture releases the texture and restores the main
 * camera. With the platform isx86 flag set, each step is skipped.
 */
using UnityEngine;

public class DMRenderTarget : MonoBehaviour
{
	public bool IsRenderTarget = false;
	private RenderTexture renderTex;
	[HideInInspector] public Camera targetCamera;
	private Camera mainCamera;
	public GameObject screen;

	public static DMRenderTarget instance = null;

	static bool isx86;

	void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// The flag is static and read only here, so BuildTargetTexture called before any Start
		// sees false.
		isx86 = Tables.rootJson["platform"]["isx86"].AsBool;
		Init ();
	}

	public void Init()
	{
		if (mainCamera != null || isx86) {
			return;
		}
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		targetCamera = GameObject.Find("/CameraTarget").GetComponent<Camera>();
		// Orthographic size is half the view height, so height/200 alongside a quad scaled by /100
		// makes the quad fill the view: 1080 pixels gives size 5.4 and a quad 10.8 units tall.
		targetCamera.orthographicSize = Screen.height / 200f;
		Transform screenTrans = targetCamera.transform.FindChild("Screen").transform;
		screenTrans.localScale = new Vector3(Screen.width / 100f, Screen.height / 100f, 0);
		screen = screenTrans.gameObject;
		screen.SetActive(false);
	}

	/// <summary>
	/// Update decrements before testing, so 1 skips one frame (1→0 returns) and captures on the
	/// next (0→-1).
	/// </summary>
	private int delay = 1; // 한 프레임 쉬었다가 캡쳐한다.

	public void SetTargetTexture()
	{
		if (isx86) {
			return;
		}
		if (mainCamera == null) {
			Init();
		}
		// Only starts a capture when none exists; an existing texture stays until
		// DistroyTargetTexture.
		if (renderTex == null) {
			delay = 1;
			enabled = true;
			return;
		}
	}

	public void DisableTargetTexture()
	{
		if (mainCamera == null || isx86) {
			return;
		}
		mainCamera.cullingMask = 1 << LayerMask.NameToLayer("Land");
		mainCamera.clearFlags = CameraClearFlags.Skybox;
		screen.SetActive(false);
	}

	private void Update()
	{
		if (DMAssetManager.instance.GetStremingCount() > 0) {
			// 아직 리소스 로딩 다 안끝났음.
			return;
		}
		if (--delay >= 0) return;
		// Renders with the Camera on this same GameObject.
		renderTex = BuildTargetTexture(GetComponent<Camera>());
		SetTargetTextureFromRenderTex (renderTex);
		enabled = false;
	}

	public void DistroyTargetTexture()
	{
		if (renderTex != null) {
			renderTex.Release();
		}
		renderTex = null;
		DisableTargetTexture();
	}

	public void SetTargetTextureFromRenderTex(RenderTexture renderTex)
	{
		if (renderTex != null) {
			Init();
			Renderer renderer = targetCamera.transform.FindChild("Screen").GetComponent<Renderer>();
			renderer.material.mainTexture = renderTex;
			renderer.material.SetColor("_Color", Color.white);
			
			Shader.SetGlobalTexture("_ScreenTex", renderTex);
			
			mainCamera.cullingMask = 0;
			mainCamera.clearFlags = CameraClearFlags.Nothing;
			
			targetCamera.gameObject.SetActive(true);			
			screen.SetActive(true);
		}		
		// Set even when renderTex is null.
		IsRenderTarget = true;
	}

	/// <summary>
	/// Renders the camera once into a screen-sized ARGB32 texture with 24-bit depth, point
	/// filtering and no mips, and returns null if the texture was not created.
	/// </summary>
	public static RenderTexture BuildTargetTexture(Camera cam)
	{
		if (isx86) {
			return null;
		}
		RenderTexture renderTex = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		renderTex.generateMips = false;
		renderTex.filterMode = FilterMode.Point;
		RenderTexture.active = renderTex;
		cam.targetTexture = renderTex;
		cam.Render();
		cam.targetTexture = null;
		RenderTexture.active = null;
		if (!renderTex.IsCreated()) {
			renderTex.Release();
			return null;
		}
		return renderTex;
	}
}
