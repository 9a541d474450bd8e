// Stand-in for Unity's colliders and physics types (Unity engine): box, sphere and capsule
// colliders with world bounds and Collider.Raycast from their transform (position, rotation and
// scale as Unity applies them); a Rigidbody with a sphere collider moved at the physics step and
// met by the scene's box colliders (no more physics than a ball's flight needs); Collision; and
// Space, the frame a position is taken in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>
	/// A disabled collider, or one whose object is not active in the scene, has empty bounds and
	/// is not hit. A ray starting inside a collider does not hit it.
	/// </summary>
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		bool Live
		{
			get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Bounds bounds
		{
			get { return Live ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Live || !Intersect(ray, out distance, out normal) || distance > maxDistance)
				return false;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			hitInfo.distance = distance;
			return true;
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		/// <summary>The distance along the ray to where it enters the shape, and the surface normal there.</summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal static float MaxAbs(float a, float b, float c)
		{
			return Math.Max(Math.Abs(a), Math.Max(Math.Abs(b), Math.Abs(c)));
		}

		/// <summary>Where a ray from outside first enters a sphere; false when it starts inside or misses.</summary>
		internal static bool SphereHit(Ray ray, Vector3 center, float radius, out float distance)
		{
			distance = 0f;
			Vector3 oc = ray.origin - center;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - radius * radius;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f)
				return false;
			distance = -b - (float)Math.Sqrt(disc);
			return distance >= 0f;
		}
	}

	/// <summary>A box of size around center in the object's own frame.</summary>
	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds WorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 h = m_Size * 0.5f;
			Vector3 e = new Vector3(
				Math.Abs(m.m00) * h.x + Math.Abs(m.m01) * h.y + Math.Abs(m.m02) * h.z,
				Math.Abs(m.m10) * h.x + Math.Abs(m.m11) * h.y + Math.Abs(m.m12) * h.z,
				Math.Abs(m.m20) * h.x + Math.Abs(m.m21) * h.y + Math.Abs(m.m22) * h.z);
			return new Bounds(m.MultiplyPoint3x4(m_Center), e * 2f);
		}

		/// <summary>
		/// Whether a sphere touches or overlaps the box, with the world normal out of the box at the
		/// contact and how deep the sphere is in.
		/// </summary>
		internal bool Touch(Vector3 centre, float radius, out Vector3 normal, out float depth)
		{
			normal = Vector3.zero;
			depth = 0f;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3 c = transform.worldToLocalMatrix.MultiplyPoint3x4(centre) - m_Center;
			Vector3 h = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
			Vector3 q = new Vector3(Mathf.Clamp(c.x, -h.x, h.x), Mathf.Clamp(c.y, -h.y, h.y), Mathf.Clamp(c.z, -h.z, h.z));
			if (q != c)
			{
				Vector3 away = centre - toWorld.MultiplyPoint3x4(q + m_Center);
				float distance = away.magnitude;
				if (distance > radius)
					return false;
				normal = away / distance;
				depth = radius - distance;
				return true;
			}
			// The centre is inside: out through the nearest face.
			Vector3 s = transform.lossyScale;
			float[] ca = { c.x, c.y, c.z }, ha = { h.x, h.y, h.z }, sa = { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) };
			int axis = 0;
			for (int i = 1; i < 3; i++)
				if ((ha[i] - Math.Abs(ca[i])) * sa[i] < (ha[axis] - Math.Abs(ca[axis])) * sa[axis])
					axis = i;
			Vector3 local = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
			normal = toWorld.MultiplyVector(ca[axis] < 0f ? -local : local).normalized;
			depth = (ha[axis] - Math.Abs(ca[axis])) * sa[axis] + radius;
			return true;
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Matrix4x4 w = transform.worldToLocalMatrix;
			Vector3 o = w.MultiplyPoint3x4(ray.origin) - m_Center;
			Vector3 d = w.MultiplyVector(ray.direction);
			Vector3 h = m_Size * 0.5f;
			float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			float side = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (da[i] == 0f)
				{
					if (oa[i] < -ha[i] || oa[i] > ha[i])
						return false;
					continue;
				}
				float t0 = (-ha[i] - oa[i]) / da[i], t1 = (ha[i] - oa[i]) / da[i];
				float s = -1f;
				if (t0 > t1)
				{
					float tmp = t0;
					t0 = t1;
					t1 = tmp;
					s = 1f;
				}
				if (t0 > near)
				{
					near = t0;
					axis = i;
					side = s;
				}
				far = Math.Min(far, t1);
			}
			if (axis < 0 || near > far || near < 0f)
				return false;
			// A face normal goes to world space by the transpose of the inverse: row "axis" of w.
			Vector3 n = axis == 0 ? new Vector3(w.m00, w.m01, w.m02) : axis == 1 ? new Vector3(w.m10, w.m11, w.m12) : new Vector3(w.m20, w.m21, w.m22);
			normal = (n * side).normalized;
			distance = near;
			return true;
		}
	}

	/// <summary>A sphere around center; its radius scaled by the largest axis of the object's scale.</summary>
	public class SphereCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal void World(out Vector3 c, out float r)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			c = t.localToWorldMatrix.MultiplyPoint3x4(m_Center);
			r = Math.Abs(m_Radius) * MaxAbs(s.x, s.y, s.z);
		}

		internal override Bounds WorldBounds()
		{
			Vector3 c;
			float r;
			World(out c, out r);
			return new Bounds(c, Vector3.one * (2f * r));
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c;
			float r;
			World(out c, out r);
			normal = Vector3.zero;
			if (!SphereHit(ray, c, r, out distance))
				return false;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	/// <summary>
	/// A capsule around center along the object's X, Y or Z axis (direction 0, 1, 2), height end to
	/// end; the height scaled by that axis of the object's scale, the radius by the larger of the
	/// other two.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public int direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		/// <summary>The ends of the segment whose points within r make the capsule.</summary>
		void World(out Vector3 p0, out Vector3 p1, out float r)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 c = t.localToWorldMatrix.MultiplyPoint3x4(m_Center);
			float along, across;
			Vector3 axis;
			if (m_Direction == 0)
			{
				along = s.x;
				across = MaxAbs(s.y, s.z, 0f);
				axis = Vector3.right;
			}
			else if (m_Direction == 2)
			{
				along = s.z;
				across = MaxAbs(s.x, s.y, 0f);
				axis = Vector3.forward;
			}
			else
			{
				along = s.y;
				across = MaxAbs(s.x, s.z, 0f);
				axis = Vector3.up;
			}
			r = Math.Abs(m_Radius) * across;
			float half = Math.Max(0f, Math.Abs(m_Height * along) * 0.5f - r);
			axis = t.rotation * axis;
			p0 = c - axis * half;
			p1 = c + axis * half;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 p0, p1;
			float r;
			World(out p0, out p1, out r);
			Vector3 lo = Vector3.Min(p0, p1) - Vector3.one * r, hi = Vector3.Max(p0, p1) + Vector3.one * r;
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 p0, p1;
			float r;
			World(out p0, out p1, out r);
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 seg = p1 - p0;
			float len = seg.magnitude;
			Vector3 a = len > 0f ? seg / len : Vector3.up;
			Vector3 oc = ray.origin - p0;
			float along = Mathf.Clamp(Vector3.Dot(oc, a), 0f, len);
			if ((oc - a * along).sqrMagnitude <= r * r)
				return false;
			// The side: the infinite cylinder, where the hit lies between the ends.
			Vector3 d = ray.direction;
			Vector3 dp = d - a * Vector3.Dot(d, a), op = oc - a * Vector3.Dot(oc, a);
			float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(op, dp), qc = op.sqrMagnitude - r * r;
			float disc = qb * qb - 4f * qa * qc;
			if (qa > 1e-12f && disc >= 0f)
			{
				float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
				float y = Vector3.Dot(oc + d * t, a);
				if (t >= 0f && y >= 0f && y <= len)
				{
					distance = t;
					normal = (op + dp * t).normalized;
				}
			}
			// The ends: the two spheres.
			foreach (Vector3 end in new[] { p0, p1 })
			{
				float t;
				if (SphereHit(ray, end, r, out t) && t < distance)
				{
					distance = t;
					normal = (ray.GetPoint(t) - end).normalized;
				}
			}
			return !float.IsPositiveInfinity(distance);
		}
	}

	/// <summary>
	/// One that is not kinematic moves at each physics step by its velocity under gravity. Where
	/// its sphere collider meets a box collider of the scene, both objects get OnCollisionEnter
	/// (OnCollisionExit when they part); the sphere is put back on the surface, the velocity into
	/// it comes back as a bounce (none once slow: the body rests on it), and the velocity along it
	/// slows by friction in proportion to the push.
	/// </summary>
	public class Rigidbody : Component
	{
		static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		const float k_Bounce = 0.4f;
		const float k_RestSpeed = 1f;
		const float k_Friction = 0.5f;

		Vector3 m_Velocity = Vector3.zero;
		Vector3 m_AngularVelocity = Vector3.zero;
		bool m_IsKinematic;
		List<Collider> m_Touching = new List<Collider>();
		static int s_Step;
		int m_Step;

		/// <summary>
		/// The engine's physics step for the scene's active bodies. A body that missed a step (it was
		/// inactive) has lost its contacts, without a message.
		/// </summary>
		internal static void Simulate(float dt)
		{
			s_Step++;
			foreach (Rigidbody body in new List<Object>(Engine.FindObjects(typeof(Rigidbody))))
			{
				if (body.m_Step != s_Step - 1)
					body.m_Touching = new List<Collider>();
				body.m_Step = s_Step;
				if (body.m_IsKinematic)
					continue;
				body.m_Velocity += s_Gravity * dt;
				body.transform.position += body.m_Velocity * dt;
				SphereCollider sphere = body.GetComponent<SphereCollider>();
				if (sphere != null && sphere.enabled)
					body.Collide(sphere);
			}
		}

		void Collide(SphereCollider sphere)
		{
			List<Collider> touching = new List<Collider>();
			foreach (BoxCollider box in new List<Object>(Engine.FindObjects(typeof(BoxCollider))))
			{
				Vector3 centre, normal;
				float radius, depth;
				sphere.World(out centre, out radius);
				if (!box.enabled || box.gameObject == gameObject || !box.Touch(centre, radius, out normal, out depth))
					continue;
				touching.Add(box);
				transform.position += normal * depth;
				float into = Vector3.Dot(m_Velocity, normal);
				if (into >= 0f)
					continue;
				float bounce = -into * k_Bounce < k_RestSpeed ? 0f : -into * k_Bounce;
				Vector3 along = m_Velocity - normal * into;
				float slow = k_Friction * (bounce - into);
				along = along.magnitude > slow ? along - along.normalized * slow : Vector3.zero;
				m_Velocity = along + normal * bounce;
			}
			foreach (Collider c in touching)
				if (!m_Touching.Contains(c))
					Contact(c, "OnCollisionEnter");
			foreach (Collider c in m_Touching)
				if (!touching.Contains(c))
					Contact(c, "OnCollisionExit");
			m_Touching = touching;
		}

		void Contact(Collider other, string message)
		{
			gameObject.SendMessage(message, new Collision(), SendMessageOptions.DontRequireReceiver);
			if (other)
				other.gameObject.SendMessage(message, new Collision(), SendMessageOptions.DontRequireReceiver);
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}
	}

	/// <summary>What a collision message carries (nothing that the code reads).</summary>
	public class Collision
	{
	}
}
