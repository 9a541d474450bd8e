// Stand-in for Unity's asset types (Unity engine): plain holders that keep what is set and draw,
// play or animate nothing. A placeholder loaded for an art file is blank.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		internal FilterMode m_FilterMode = FilterMode.Bilinear;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}

		public FilterMode filterMode
		{
			get { return m_FilterMode; }
			set { m_FilterMode = value; }
		}
	}

	/// <summary>
	/// A picture kept as colours, rows from the bottom. The placeholder for an art file (and a
	/// downloaded picture, which is not decoded) is 2x2 white; a new texture starts clear.
	/// </summary>
	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		TextureFormat m_Format;

		internal Texture2D() : this(2, 2, TextureFormat.RGBA32, false)
		{
			for (int i = 0; i < m_Pixels.Length; i++)
				m_Pixels[i] = Color.white;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_Pixels = new Color[width * height];
		}

		/// <summary>Level 0 only: the mip levels are not kept.</summary>
		public Color[] GetPixels(int miplevel)
		{
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			System.Array.Copy(colors, m_Pixels, System.Math.Min(colors.Length, m_Pixels.Length));
		}

		Color Texel(int x, int y)
		{
			x = ((x % m_Width) + m_Width) % m_Width;
			y = ((y % m_Height) + m_Height) % m_Height;
			return m_Pixels[y * m_Width + x];
		}

		/// <summary>At normalized coordinates, between the four nearest texels, repeating at the edges.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Pixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = (int)System.Math.Floor(x), y0 = (int)System.Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color a = Lerp(Texel(x0, y0), Texel(x0 + 1, y0), fx);
			Color b = Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), fx);
			return Lerp(a, b, fy);
		}

		static Color Lerp(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		/// <summary>Nothing is drawn, so the pixels read from the screen are black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x >= 0 && destX + x < m_Width && destY + y >= 0 && destY + y < m_Height)
						m_Pixels[(destY + y) * m_Width + destX + x] = Color.black;
		}

		/// <summary>Uploads to the graphics card: nothing to do here.</summary>
		public void Apply()
		{
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.m_Pixels = (Color[])m_Pixels.Clone();
			return copy;
		}
	}

	public sealed class Texture3D : Texture
	{
	}

	/// <summary>A render target: created once a camera renders into it, until released.</summary>
	public class RenderTexture : Texture
	{
		internal int m_Depth;
		internal RenderTextureFormat m_Format;
		internal bool m_Created;
		bool m_GenerateMips = true;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
			m_Format = format;
		}

		public static RenderTexture active { get; set; }

		public bool generateMips
		{
			get { return m_GenerateMips; }
			set { m_GenerateMips = value; }
		}

		public bool IsCreated()
		{
			return m_Created;
		}

		public void Release()
		{
			m_Created = false;
		}
	}

	/// <summary>
	/// A clip: its length and the localPosition curves of the transform it animates, which an
	/// Animation writes there (none, and length 0, for a placeholder). In the plain asset form
	/// (AssetBundle.cs) "localPosition" lists its keys as [time, x, y, z], joined by straight lines.
	/// </summary>
	public sealed class AnimationClip : Object
	{
		float m_Length;
		AnimationCurve[] m_Position;

		public float length
		{
			get { return m_Length; }
			internal set { m_Length = value; }
		}

		float[][] localPosition
		{
			set
			{
				m_Position = new AnimationCurve[3];
				for (int axis = 0; axis < 3; axis++)
				{
					Keyframe[] keys = new Keyframe[value.Length];
					for (int i = 0; i < keys.Length; i++)
					{
						float inSlope = i > 0 ? Slope(value[i - 1], value[i], axis) : 0f;
						float outSlope = i + 1 < keys.Length ? Slope(value[i], value[i + 1], axis) : 0f;
						keys[i] = new Keyframe(value[i][0], value[i][axis + 1], inSlope, outSlope);
					}
					m_Position[axis] = new AnimationCurve(keys);
				}
			}
		}

		static float Slope(float[] a, float[] b, int axis)
		{
			return b[0] > a[0] ? (b[axis + 1] - a[axis + 1]) / (b[0] - a[0]) : 0f;
		}

		/// <summary>Writes the curves at the time into the animated transform.</summary>
		internal void Sample(Transform target, float time)
		{
			if (m_Position != null)
				target.localPosition = new Vector3(m_Position[0].Evaluate(time), m_Position[1].Evaluate(time), m_Position[2].Evaluate(time));
		}
	}

	/// <summary>
	/// A controller: its states as the Animator plays them ("Layer.State"), each with its clip's
	/// name and length; the transitions are not kept (no states for a placeholder).
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		[System.Serializable]
		internal class State
		{
			public string name;
			public string clip;
			public float length;
			internal AnimationClip m_Clip;
		}

		State[] states = new State[0];

		/// <summary>The state played under that name, with its clip; null when the controller has none.</summary>
		internal State Find(string name)
		{
			foreach (State s in states)
			{
				if (s.name != name || string.IsNullOrEmpty(s.clip))
					continue;
				if (s.m_Clip == null)
				{
					s.m_Clip = new AnimationClip();
					s.m_Clip.name = s.clip;
					s.m_Clip.length = s.length;
				}
				return s;
			}
			return null;
		}
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class Shader : Object
	{
		/// <summary>The global textures that shaders would read.</summary>
		internal static readonly Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();

		Shader()
		{
		}

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>The shaders' code is not here: any name gives a shader of that name.</summary>
		public static Shader Find(string name)
		{
			return new Shader(name);
		}

		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
			s_GlobalTextures[propertyName] = tex;
		}
	}

	/// <summary>
	/// A material's shader and property values. With no shader code, a property exists once it
	/// has been set; mainTexture is "_MainTex" and color "_Color". A placeholder material's shader
	/// has no name.
	/// </summary>
	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		/// <summary>A blank material (the placeholder; Unity itself has no such constructor).</summary>
		public Material()
		{
			m_Shader = Shader.Find(string.Empty);
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public bool HasProperty(string propertyName)
		{
			return m_Textures.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		internal Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		internal override Object CloneAsset()
		{
			Material copy = new Material(this);
			return copy;
		}
	}

	/// <summary>Vertices only; the bounds follow them.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Bounds m_Bounds;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
		}

		void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				lo = Vector3.Min(lo, v);
				hi = Vector3.Max(hi, v);
			}
			m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}
}
