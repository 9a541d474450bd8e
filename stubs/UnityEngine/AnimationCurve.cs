// Stand-in for UnityEngine.Keyframe, AnimationCurve and WrapMode (Unity engine): the curve math only.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[System.Serializable]
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	// Keys sorted by time; between two keys a cubic Hermite segment on their values and tangents
	// (the outTangent of the left key, the inTangent of the right one); an infinite tangent holds
	// the left value (a step). Outside the keys the wrap modes apply: Loop and PingPong repeat the
	// keys' span, the others hold the end value.
	[System.Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				System.Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_Keys.Length; } }

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
				return 0f;
			Keyframe first = m_Keys[0], last = m_Keys[m_Keys.Length - 1];
			float span = last.time - first.time;
			if (span <= 0f)
				return first.value;
			if (time < first.time || time > last.time)
			{
				WrapMode mode = time < first.time ? preWrapMode : postWrapMode;
				if (mode == WrapMode.Loop)
					time = first.time + Mathf.Repeat(time - first.time, span);
				else if (mode == WrapMode.PingPong)
					time = first.time + Mathf.PingPong(time - first.time, span);
				else
					return time < first.time ? first.value : last.value;
			}
			int i = 1;
			while (i < m_Keys.Length - 1 && time > m_Keys[i].time)
				i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return time >= k1.time ? k1.value : k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
