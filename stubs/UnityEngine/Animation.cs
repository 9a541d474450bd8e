// Stand-in for Unity's animation components (Unity engine): the legacy Animation with its
// AnimationStates, and the Animator with its parameters and current state. A legacy state's time
// runs on game time at its speed (a clip that is not looped stops at its end), and each playing
// state's clip is written into the transform every frame (at the physics step with
// animatePhysics). There is no state machine: the Animator keeps the state last played, whose
// normalized time runs with time and speed over the length of the controller's clip for it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	/// <summary>A handle compared by reference.</summary>
	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !ReferenceEquals(x, y);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// One clip in an Animation. While enabled (playing) its time moves by the game time passed
	/// times its speed, worked out when it is read; a clip whose wrap mode is not Loop, PingPong
	/// or ClampForever stops at its end (its start, when running backwards) and rewinds to 0.
	/// </summary>
	public sealed class AnimationState : TrackedReference
	{
		internal string m_Name;
		internal AnimationClip m_Clip;
		bool m_Enabled;
		float m_Time;
		float m_Speed = 1f;
		float m_Stamp;
		WrapMode m_WrapMode = WrapMode.Default;
		internal readonly List<Transform> m_MixingTransforms = new List<Transform>();

		internal AnimationState()
		{
		}

		internal AnimationState(string name, AnimationClip clip)
		{
			m_Name = name;
			m_Clip = clip;
		}

		/// <summary>Brings the time up to the game's clock.</summary>
		void Sync()
		{
			float now = Time.time;
			if (m_Enabled && m_Speed != 0f && now > m_Stamp)
			{
				m_Time += (now - m_Stamp) * m_Speed;
				float len = length;
				if (m_WrapMode == WrapMode.ClampForever)
					m_Time = Mathf.Clamp(m_Time, 0f, len);
				else if (m_WrapMode != WrapMode.Loop && m_WrapMode != WrapMode.PingPong && (m_Speed > 0f ? m_Time >= len : m_Time <= 0f))
				{
					m_Enabled = false;
					m_Time = 0f;
				}
			}
			m_Stamp = now;
		}

		public string name
		{
			get { return m_Name; }
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public float length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		public bool enabled
		{
			get { Sync(); return m_Enabled; }
			set { Sync(); m_Enabled = value; }
		}

		public float time
		{
			get { Sync(); return m_Time; }
			set { Sync(); m_Time = value; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { Sync(); m_Speed = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { Sync(); m_WrapMode = value; }
		}

		public void AddMixingTransform(Transform mix, bool recursive)
		{
			m_MixingTransforms.Add(mix);
		}
	}

	/// <summary>The legacy animation component: its clips by name, the default clip and which are playing.</summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		AnimationClip m_Clip;
		AnimationClip[] m_Animations = new AnimationClip[0];
		List<AnimationState> m_States = new List<AnimationState>();
		bool m_PlayAutomatically = true;
		bool m_AnimatePhysics;
		AnimationCullingType m_CullingType = AnimationCullingType.AlwaysAnimate;

		/// <summary>A state for each clip set on the component (the default one and the list).</summary>
		List<AnimationState> States()
		{
			foreach (AnimationClip c in m_Animations)
				if (c != null && Find(c.name) == null)
					m_States.Add(new AnimationState(c.name, c));
			if (m_Clip != null && Find(m_Clip.name) == null)
				m_States.Add(new AnimationState(m_Clip.name, m_Clip));
			return m_States;
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.m_Name == name)
					return s;
			return null;
		}

		/// <summary>The default clip.</summary>
		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public bool playAutomatically
		{
			get { return m_PlayAutomatically; }
			set { m_PlayAutomatically = value; }
		}

		public bool animatePhysics
		{
			get { return m_AnimatePhysics; }
			set { m_AnimatePhysics = value; }
		}

		public AnimationCullingType cullingType
		{
			get { return m_CullingType; }
			set { m_CullingType = value; }
		}

		/// <summary>The state of that name, or null.</summary>
		public AnimationState this[string name]
		{
			get
			{
				States();
				return Find(name);
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.enabled)
						return true;
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			States();
			AnimationState s = Find(newName);
			if (s != null)
				m_States.Remove(s);
			m_States.Add(new AnimationState(newName, clip));
		}

		/// <summary>Plays the state from where it is and stops the others; false when there is no such state.</summary>
		public bool Play(string animation)
		{
			AnimationState played = this[animation];
			if (played == null)
				return false;
			foreach (AnimationState s in m_States)
				if (s != played)
					s.enabled = false;
			played.enabled = true;
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return States().ToArray().GetEnumerator();
		}

		/// <summary>The engine's animation pass: each playing state's clip written at its time.</summary>
		internal static void SampleAll(bool physics)
		{
			foreach (Animation a in Engine.FindObjects(typeof(Animation)))
				if (a.enabled && a.m_AnimatePhysics == physics)
					foreach (AnimationState s in a.m_States.ToArray())
						if (s.m_Clip != null && s.enabled)
							s.m_Clip.Sample(a.transform, s.time);
		}
	}

	/// <summary>The state of an Animator layer: its name's hash and the normalized time.</summary>
	public struct AnimatorStateInfo
	{
		internal int m_NameHash;
		internal float m_NormalizedTime;

		public int nameHash
		{
			get { return m_NameHash; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_Clip;

		public AnimationClip clip
		{
			get { return m_Clip; }
		}
	}

	/// <summary>
	/// Keeps its parameters and the state last played (with Play, the host standing in for the
	/// state machine, which is a scene asset); the current clip is the one the controller lists
	/// for that state, and the state's normalized time runs over its length.
	/// </summary>
	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_Controller;
		float m_Speed = 1f;
		AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;
		AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;
		string m_State;
		int m_StateHash;
		float m_NormalizedTime;
		// Parameters by name hash; a bool or a trigger is 1 or 0. Lists, so that a copy made by
		// Instantiate has its own.
		List<int> m_ParamHashes = new List<int>();
		List<float> m_ParamValues = new List<float>();

		/// <summary>A stable hash of the name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public AnimatorCullingMode cullingMode
		{
			get { return m_CullingMode; }
			set { m_CullingMode = value; }
		}

		public AnimatorUpdateMode updateMode
		{
			get { return m_UpdateMode; }
			set { m_UpdateMode = value; }
		}

		void SetParam(string name, float value)
		{
			int hash = StringToHash(name);
			int i = m_ParamHashes.IndexOf(hash);
			if (i < 0)
			{
				m_ParamHashes.Add(hash);
				m_ParamValues.Add(value);
			}
			else
				m_ParamValues[i] = value;
		}

		float GetParam(string name)
		{
			int i = m_ParamHashes.IndexOf(StringToHash(name));
			return i < 0 ? 0f : m_ParamValues[i];
		}

		public void SetBool(string name, bool value)
		{
			SetParam(name, value ? 1f : 0f);
		}

		/// <summary>A bool's value, or whether a trigger is set.</summary>
		public bool GetBool(string name)
		{
			return GetParam(name) != 0f;
		}

		public void SetFloat(string name, float value)
		{
			SetParam(name, value);
		}

		public float GetFloat(string name)
		{
			return GetParam(name);
		}

		/// <summary>Stays set: there is no state machine to consume it.</summary>
		public void SetTrigger(string name)
		{
			SetParam(name, 1f);
		}

		/// <summary>Enters the state ("Layer.State" as the callers hash it) at the normalized time.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			m_State = stateName;
			m_StateHash = StringToHash(stateName);
			m_NormalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_NameHash = m_StateHash;
			info.m_NormalizedTime = m_NormalizedTime;
			return info;
		}

		RuntimeAnimatorController.State Current
		{
			get { return m_State != null && m_Controller != null ? m_Controller.Find(m_State) : null; }
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			RuntimeAnimatorController.State state = Current;
			if (state == null)
				return new AnimatorClipInfo[0];
			AnimatorClipInfo info = new AnimatorClipInfo();
			info.m_Clip = state.m_Clip;
			return new AnimatorClipInfo[] { info };
		}

		/// <summary>
		/// The engine's pass: enabled Animators move their state on by the time passed (at the
		/// physics step with AnimatePhysics, else each frame, unscaled with UnscaledTime) times speed.
		/// </summary>
		internal static void AdvanceAll(bool physics)
		{
			foreach (Animator a in Engine.FindObjects(typeof(Animator)))
			{
				if (!a.enabled || (a.m_UpdateMode == AnimatorUpdateMode.AnimatePhysics) != physics)
					continue;
				RuntimeAnimatorController.State state = a.Current;
				float dt = a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
				if (state != null && state.length > 0f)
					a.m_NormalizedTime += dt * a.m_Speed / state.length;
			}
		}
	}
}
