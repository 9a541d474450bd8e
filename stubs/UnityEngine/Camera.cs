// Stand-in for UnityEngine.Camera (Unity engine): the projection between world, viewport and
// screen points from the camera's position and rotation (looking along its +Z, left-handed as in
// Unity), perspective with a vertical field of view or orthographic; the rest plain values.
// Nothing is drawn.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2
	}

	public class Camera : Behaviour
	{
		float m_FieldOfView = 60f;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		bool m_Orthographic;
		float m_OrthographicSize = 5f;
		float m_Depth;
		int m_CullingMask = -1;
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
		RenderTexture m_TargetTexture;

		/// <summary>The first enabled camera in the scene tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		/// <summary>Vertical, in degrees.</summary>
		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		/// <summary>Half the height of the view, in world units.</summary>
		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public float depth
		{
			get { return m_Depth; }
			set { m_Depth = value; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		public CameraClearFlags clearFlags
		{
			get { return m_ClearFlags; }
			set { m_ClearFlags = value; }
		}

		public RenderingPath renderingPath
		{
			get { return m_RenderingPath; }
			set { m_RenderingPath = value; }
		}

		public RenderTexture targetTexture
		{
			get { return m_TargetTexture; }
			set { m_TargetTexture = value; }
		}

		/// <summary>The size rendered to: the target texture's, else the screen's.</summary>
		int PixelWidth
		{
			get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
		}

		int PixelHeight
		{
			get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
		}

		public float aspect
		{
			get { return PixelHeight == 0 ? 1f : (float)PixelWidth / PixelHeight; }
		}

		/// <summary>Nothing is drawn; the target texture now exists.</summary>
		public void Render()
		{
			if (m_TargetTexture != null)
				m_TargetTexture.m_Created = true;
		}

		/// <summary>Half the view's width and height at one unit of depth (perspective) or in all (orthographic).</summary>
		Vector2 HalfExtent()
		{
			float h = m_Orthographic ? m_OrthographicSize : (float)System.Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		/// <summary>x and y from 0 to 1 across the view (bottom left 0,0); z the depth in world units.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfExtent();
			float d = m_Orthographic ? 1f : p.z;
			return new Vector3(0.5f + 0.5f * p.x / (half.x * d), 0.5f + 0.5f * p.y / (half.y * d), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector2 half = HalfExtent();
			float d = m_Orthographic ? 1f : position.z;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * half.x * d, (position.y - 0.5f) * 2f * half.y * d, position.z);
			return t.position + t.rotation * p;
		}

		/// <summary>x and y in pixels (bottom left 0,0); z the depth in world units.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
		}
	}
}
