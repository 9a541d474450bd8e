// The host's part of the Unity engine stand-in (not Unity API): the scene's objects, the
// lifecycle calls, coroutines, Invoke, destruction at the end of the frame, and Step(), which
// runs one frame. A host (the example, a test) sets the paths and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_Scene = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Object>> s_Destroys = new List<KeyValuePair<float, Object>>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static float s_FixedAccumulator;
		static string s_PendingLevel;
		static readonly List<KeyValuePair<string, AsyncOperation>> s_AdditiveLevels = new List<KeyValuePair<string, AsyncOperation>>();

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		/// <summary>Where Application.persistentDataPath points (a folder the host sets).</summary>
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");

		/// <summary>The folder Resources.Load reads (Resources/ beside the program by default).</summary>
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Every line Debug writes, for a host or test that wants to read the log.</summary>
		public static event Action<string> Logged;

		internal static void Log(string line)
		{
			Console.WriteLine(line);
			if (Logged != null)
				Logged(line);
		}

		/// <summary>A key goes down in the next frame (Input.GetKeyDown).</summary>
		public static void PressKey(KeyCode key)
		{
			Input.s_KeysDown.Add(key);
		}

		/// <summary>A mouse button goes down or up in the next frame.</summary>
		public static void MouseButton(int button, bool down)
		{
			(down ? Input.s_ButtonsDown : Input.s_ButtonsUp).Add(button);
		}

		/// <summary>The GUI button with this text is pressed in the next frame's GUI pass.</summary>
		public static void PressButton(string text)
		{
			GUI.s_Pressed = text;
		}

		/// <summary>Runs frames of dt seconds (unscaled) each.</summary>
		public static void Step(int frames = 1, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++)
				Frame(dt);
		}

		/// <summary>Runs frames until the given (unscaled) seconds have passed.</summary>
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			Step(Math.Max(1, (int)Math.Ceiling(seconds / dt)), dt);
		}

		/// <summary>Destroys every object and starts the clock again (a new run in one process).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Scene.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			s_Scene.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_Invokes.Clear();
			s_FixedAccumulator = 0f;
			s_PendingLevel = null;
			s_AdditiveLevels.Clear();
			Time.Reset();
			Resources.ClearCache();
			PlayerPrefs.Unload();
		}

		/// <summary>Tells every behaviour the application pauses or resumes.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours(false))
				Messages.Call(b, "OnApplicationPause", paused, true);
		}

		/// <summary>
		/// Tells every behaviour the application quits, then, as Unity does, destroys every object
		/// (OnDisable, OnDestroy) and saves PlayerPrefs.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours(false))
				Messages.Call(b, "OnApplicationQuit", null, false);
			foreach (GameObject go in s_Scene.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			PlayerPrefs.Save();
		}

		static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			RunStarts();
			s_FixedAccumulator += Time.deltaTime;
			int steps = 0;
			while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps++ < 20)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.s_InFixed = true;
				try
				{
					foreach (MonoBehaviour b in Behaviours(true))
						if (b.m_Started)
							Messages.Call(b, "FixedUpdate", null, false);
					Animation.SampleAll(true);
					Animator.AdvanceAll(true);
					Rigidbody.Simulate(Time.fixedDeltaTime);
					RunCoroutines(Coroutine.Phase.Fixed);
				}
				finally
				{
					Time.s_InFixed = false;
				}
			}
			RunStarts();
			foreach (MonoBehaviour b in Behaviours(true))
				if (b.m_Started)
					Messages.Call(b, "Update", null, false);
			RunInvokes();
			RunCoroutines(Coroutine.Phase.Update);
			Animation.SampleAll(false);
			Animator.AdvanceAll(false);
			foreach (MonoBehaviour b in Behaviours(true))
				if (b.m_Started)
					Messages.Call(b, "LateUpdate", null, false);
			RunDestroys();
			foreach (MonoBehaviour b in Behaviours(true))
				if (b.m_Started)
					Messages.Call(b, "OnGUI", null, false);
			GUI.s_Pressed = null;
			RunCoroutines(Coroutine.Phase.EndOfFrame);
			RunDestroys();
			Input.EndFrame();
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				foreach (GameObject go in s_Scene.ToArray())
					if (go.transform.parent == null && !go.m_DontDestroyOnLoad)
						DestroyNow(go);
				BringUpLevel(level);
			}
			foreach (KeyValuePair<string, AsyncOperation> additive in s_AdditiveLevels.ToArray())
			{
				s_AdditiveLevels.Remove(additive);
				BringUpLevel(additive.Key);
				additive.Value.m_Done = true;
			}
		}

		/// <summary>A scene's root objects, from Resources/Scenes/&lt;name&gt;.prefab when it is there.</summary>
		static void BringUpLevel(string name)
		{
			GameObject scene = Resources.Load<GameObject>("Scenes/" + name);
			if (scene == null)
				return;
			GameObject copy = (GameObject)Object.Instantiate(scene);
			foreach (Transform root in copy.transform.m_Children.ToArray())
				root.parent = null;
			Object.DestroyImmediate(copy);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours(true))
			{
				if (b.m_Started || !b.m_Awoken)
					continue;
				b.m_Started = true;
				object r = Messages.Call(b, "Start", null, false);
				if (r is IEnumerator)
					StartCoroutine(b, (IEnumerator)r, "Start");
			}
		}

		/// <summary>The scene's MonoBehaviours; with activeOnly, those active and enabled.</summary>
		internal static List<MonoBehaviour> Behaviours(bool activeOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Scene.ToArray())
			{
				if (activeOnly && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.m_Destroyed && (!activeOnly || b.m_Enabled))
						list.Add(b);
				}
			}
			return list;
		}

		internal static void Register(GameObject go)
		{
			s_Scene.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_Scene.ToArray();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in s_Scene.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.GetComponents(type))
					yield return c;
			}
		}

		/// <summary>Awake and OnEnable of a component whose object is active in the scene.</summary>
		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.m_Awoken)
				return;
			b.m_Awoken = true;
			Messages.Call(b, "Awake", null, false);
			if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
				Enable(b);
		}

		static void Enable(Behaviour b)
		{
			if (b.m_OnEnableCalled)
				return;
			b.m_OnEnableCalled = true;
			Messages.Call(b, "OnEnable", null, false);
		}

		static void Disable(Behaviour b)
		{
			if (!b.m_OnEnableCalled)
				return;
			b.m_OnEnableCalled = false;
			Messages.Call(b, "OnDisable", null, false);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.m_Awoken || b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (b.m_Enabled)
				Enable(b);
			else
				Disable(b);
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray())
				Subtree(child.gameObject, list);
		}

		/// <summary>
		/// Applies a change of activation or parent and calls Awake/OnEnable or OnDisable on the
		/// objects whose activity in the scene it changed.
		/// </summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			List<GameObject> objects = new List<GameObject>();
			Subtree(go, objects);
			bool[] before = objects.Select(o => o.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject o = objects[i];
				bool now = o.activeInHierarchy;
				if (before[i] == now)
					continue;
				foreach (Component c in o.m_Components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.m_Destroyed)
						continue;
					if (now)
					{
						if (!b.m_Awoken)
							Awaken(b);
						else if (b.m_Enabled)
							Enable(b);
					}
					else
					{
						Disable(b);
						StopCoroutines(b);
					}
				}
			}
		}

		static void StopCoroutines(Behaviour b)
		{
			MonoBehaviour m = b as MonoBehaviour;
			if (m != null)
				foreach (Coroutine c in m.m_Coroutines.ToArray())
					c.Stop();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			c.Advance();
			return c;
		}

		static void RunCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_Owner.m_Destroyed)
				{
					c.Stop();
					s_Coroutines.Remove(c);
					continue;
				}
				if (c.Ready(phase))
					c.Advance();
				if (c.m_Done)
					s_Coroutines.Remove(c);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			Invocation i = new Invocation();
			i.owner = owner;
			i.method = method;
			i.time = Time.time + time;
			s_Invokes.Add(i);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.time > Time.time)
					continue;
				s_Invokes.Remove(i);
				if (i.owner)
					Messages.Call(i.owner, i.method, null, false);
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj == null || obj.m_DestroyQueued)
				return;
			obj.m_DestroyQueued = true;
			s_Destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<float, Object> d in s_Destroys.ToArray())
			{
				if (d.Key > Time.time)
					continue;
				s_Destroys.RemoveAll(x => ReferenceEquals(x.Value, d.Value));
				DestroyNow(d.Value);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
				return;
			}
			obj.OnDestroyNow();
			obj.m_Destroyed = true;
		}

		internal static void DestroyGameObject(GameObject go)
		{
			List<GameObject> objects = new List<GameObject>();
			Subtree(go, objects);
			foreach (GameObject o in objects)
				foreach (Component c in o.m_Components.ToArray())
					if (c is Behaviour && o.activeInHierarchy)
						Disable((Behaviour)c);
			foreach (GameObject o in objects)
			{
				foreach (Component c in o.m_Components.ToArray())
				{
					EndComponent(c);
					c.m_Destroyed = true;
				}
				o.m_Destroyed = true;
				s_Scene.RemoveAll(x => ReferenceEquals(x, o));
			}
			Transform parent = go.transform.parent;
			// By reference: a destroyed transform no longer equals itself (it counts as null).
			if (!ReferenceEquals(parent, null))
				parent.m_Children.RemoveAll(t => ReferenceEquals(t, go.transform));
		}

		static void EndComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null)
				return;
			StopCoroutines(b);
			MonoBehaviour m = b as MonoBehaviour;
			if (m != null)
				s_Invokes.RemoveAll(i => i.owner == m);
			if (b.m_Awoken)
				Messages.Call(b, "OnDestroy", null, false);
		}

		internal static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && c.gameObject.activeInHierarchy)
				Disable(b);
			EndComponent(c);
			c.gameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
		}

		/// <summary>
		/// Application.LoadLevel: at the end of this frame every object not kept is destroyed and
		/// the scene's roots come up.
		/// </summary>
		internal static void LoadLevel(string name)
		{
			s_PendingLevel = name;
		}

		/// <summary>Application.LoadLevelAdditiveAsync: the scene's roots come up beside what is there at the end of this frame.</summary>
		internal static AsyncOperation LoadLevelAdditive(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			operation.m_Done = false;
			s_AdditiveLevels.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
			return operation;
		}
	}
}
