// Stand-in for Unity's rendering components and settings (Unity engine): renderers, mesh
// filter, text mesh, lights, lightmaps, render settings and particle systems. Plain holders:
// they keep what is set; nothing is drawn, lit or emitted.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum LightmapsMode
	{
		Single = 0,
		Dual = 1,
		Directional = 2
	}

	/// <summary>
	/// Its materials. Reading material or materials first gives the renderer its own copies of
	/// the shared ones ("name (Instance)"), as Unity does; setting them uses what is set. A copy
	/// made by Instantiate shares the materials and makes its own copies when it reads them.
	/// </summary>
	public class Renderer : Component
	{
		// Kept outside the fields, which Instantiate copies.
		static readonly ConditionalWeakTable<Renderer, object> s_Instanced = new ConditionalWeakTable<Renderer, object>();
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		int m_LightmapIndex = -1;
		Vector4 m_LightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] m = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				m[0] = value;
				m_Materials = m;
				s_Instanced.Remove(this);
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = (Material[])value.Clone();
				s_Instanced.Remove(this);
			}
		}

		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		void Instance()
		{
			object seen;
			if (s_Instanced.TryGetValue(this, out seen))
				return;
			s_Instanced.Add(this, null);
			for (int i = 0; i < m_Materials.Length; i++)
			{
				Material m = m_Materials[i];
				if (m == null)
					continue;
				m_Materials[i] = new Material(m);
				m_Materials[i].name = m.name + " (Instance)";
			}
		}

		public int lightmapIndex
		{
			get { return m_LightmapIndex; }
			set { m_LightmapIndex = value; }
		}

		public Vector4 lightmapScaleOffset
		{
			get { return m_LightmapScaleOffset; }
			set { m_LightmapScaleOffset = value; }
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_SharedMesh;
		Bounds m_LocalBounds;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}

		public Bounds localBounds
		{
			get { return m_LocalBounds; }
			set { m_LocalBounds = value; }
		}
	}

	public class TrailRenderer : Renderer
	{
		float m_Time = 5f;

		/// <summary>How long, in seconds, the trail's tail lasts.</summary>
		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}
	}

	/// <summary>
	/// Reading mesh gives the filter its own copy of the shared mesh (a new one when none is set);
	/// a copy made by Instantiate makes its own when it reads it.
	/// </summary>
	public class MeshFilter : Component
	{
		static readonly ConditionalWeakTable<MeshFilter, object> s_Instanced = new ConditionalWeakTable<MeshFilter, object>();
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				s_Instanced.Remove(this);
			}
		}

		public Mesh mesh
		{
			get
			{
				object seen;
				if (!s_Instanced.TryGetValue(this, out seen))
				{
					Mesh copy = m_Mesh == null ? new Mesh() : (Mesh)m_Mesh.CloneAsset();
					if (m_Mesh != null)
						copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					s_Instanced.Add(this, null);
				}
				return m_Mesh;
			}
			set { sharedMesh = value; }
		}
	}

	public sealed class TextMesh : Component
	{
		string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}

	public class Light : Behaviour
	{
		Color m_Color = Color.white;
		float m_Intensity = 1f;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return s_Lightmaps; }
			set { s_Lightmaps = value ?? new LightmapData[0]; }
		}

		public static LightmapsMode lightmapsMode { get; set; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
	}

	/// <summary>
	/// Whether it plays, from Play until Stop (each also for the systems among its children); no
	/// particles are emitted.
	/// </summary>
	public class ParticleSystem : Component
	{
		float m_Duration = 5f;
		bool m_Loop = true;
		bool m_Playing;
		float m_Time;
		bool m_EnableEmission = true;

		/// <summary>The length of one cycle, in seconds.</summary>
		public float duration
		{
			get { return m_Duration; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		public void Play()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
				p.m_Playing = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
				p.m_Playing = false;
		}

		public void Clear()
		{
		}
	}
}
