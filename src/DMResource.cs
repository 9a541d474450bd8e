/*
 * Kept across scene loads and reachable through instance, this component loads scenes, clones
 * assets under the source's name, disables objects after a delay, restarts effects and reports
 * their longest length, and resamples textures. The coroutines run on this component, so they stop
 * if it is disabled or destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DMResource : MonoBehaviour
{
	public static DMResource instance = null;
	
	void Awake()
	{
		instance = this;
		DMScene.DontDestroyOnScene(gameObject);
	}

	public void LoadScene(string name)
	{
		Application.LoadLevel(name);
	}

	public void AddScene(string name, DMDelagate.Callback loadComplet)
	{
		// The high background loading priority is global and is left in place after the load.
		Application.backgroundLoadingPriority = ThreadPriority.High;
		StartCoroutine(AddSceneAsync(name, loadComplet));
	}

	private IEnumerator AddSceneAsync(string name, DMDelagate.Callback loadComplet)
	{
		AsyncOperation asy = Application.LoadLevelAdditiveAsync(name);
		yield return asy;
		if (loadComplet != null) {
			loadComplet();
		}
	}

	/// <summary>
	/// Returns null for a null source, and also when the clone is not a T.
	/// </summary>
	public T Initialize<T>(Object src) where T : class
	{
		if (src == null) {
			return null; // 만들 요소가 없다.
		}

		Object obj = Instantiate(src);
		obj.name = src.name;
		return obj as T;
	}

	public GameObject Initialize(GameObject src, Transform parent, Vector3 localPosition, Quaternion localRotation)
	{
		if (src == null) {
			return null; // 만들 요소가 없다.
		}

		Transform trans = DMScene.InstantiateOnScene(src).transform;
		trans.name = src.name;
		// The parent is set before the local pose, so position and rotation are relative to the
		// new parent.
		trans.parent = parent;
		trans.localPosition = localPosition;
		trans.localRotation = localRotation;
		return trans.gameObject;
	}

	public T LoadResource<T>(string path) where T : class
	{
		// A missing asset or one not of type T gives null, which Initialize passes through.
		Object src = Resources.Load(path, typeof(T));
		return Initialize<T>(src);
	}

	public void Disable(GameObject go, float time, bool IsChild)
	{
		StartCoroutine(DisableDelay(go, time, IsChild));
	}

	private IEnumerator DisableDelay(GameObject go, float time, bool IsChild)
	{
		yield return new WaitForSeconds(time);
		// Unity's bool check also skips objects destroyed during the wait.
		if (go) {
			go.SetActive(false);
			if (IsChild) {
				go.transform.SetChildAllActive(false);
			}
		}
	}

	public void PlayParticle(GameObject go)
	{
		if (go == null) {
			return;
		}
		ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in ps) {
			if (particle.isPlaying) {
				particle.Stop();
				particle.Clear();
			}
			particle.time = 0;
			particle.Play();
		}
	}

	/// <summary>
	/// Restarts particles, default animation clips and UITweeners on go (or its children) and
	/// returns the longest of their lengths; particles lasting 2 s and a tween with delay 0.5 and
	/// duration 1 give 2. A null go returns 0.
	/// </summary>
	public float ResetPlay(GameObject go, bool IsChild)
	{
		if (go == null) {
			return 0;
		}
		float maxTime = 0;
		ParticleSystem[] ps = IsChild ? go.GetComponentsInChildren<ParticleSystem>() : go.GetComponents<ParticleSystem>();
		foreach (ParticleSystem particle in ps) {
			if (maxTime < particle.duration) {
				maxTime = particle.duration;
			}
			// Stopping first clears old particles and leaves isPlaying false, so the next check
			// restarts every system.
			if (particle.isPlaying) {
				particle.Stop();
				particle.Clear();
			}
			if (!particle.isPlaying) {
				particle.Play();
				particle.time = 0;
				particle.enableEmission = true;
			}
		}
		
		Animation[] animations = IsChild ? go.GetComponentsInChildren<Animation>() : go.GetComponents<Animation>();
		foreach (Animation anim in animations) {
			if (anim.clip != null) {
				AnimationState def = anim[anim.clip.name];
				def.time = 0;
				if (maxTime < def.length) {
					maxTime = def.length;
				}
				anim.Play(anim.clip.name);
			}
		}
		
		UITweener[] tweeners = IsChild ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tween in tweeners) {
			if (maxTime < tween.delay + tween.duration) {
				maxTime = tween.delay + tween.duration;
			}
			tween.ResetToBeginning();
			tween.tweenFactor = 0;
			tween.PlayForward();
		}

		return maxTime;
	}

	/// <summary>
	/// Fills each target pixel i by bilinear sampling at u = (i % width) / width and v = floor(i /
	/// width) / height; for a 4x2 target, i = 5 samples (0.25, 0.5). The source must be readable
	/// for GetPixelBilinear.
	/// </summary>
	public static Texture2D ScaleTexture(Texture2D source, TextureFormat format, int targetWidth, int targetHeight)
	{
		Texture2D target = new Texture2D(targetWidth, targetHeight, format, false);
		Color[] targetPixels = target.GetPixels(0);
		float incX = 1f/targetWidth;
		float incY = 1f/targetHeight;
		for(int i = 0; i < targetPixels.Length; i++) {
			targetPixels[i] = source.GetPixelBilinear(incX * ((float)i%targetWidth), incY * Mathf.Floor(i/targetWidth));
		}
		target.SetPixels(targetPixels, 0);
		target.Apply();
		return target;
	}
}
