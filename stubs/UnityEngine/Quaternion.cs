// Stand-in for UnityEngine.Quaternion (Unity engine): the math only.
// Unity's conventions: left-handed, Y up, Euler angles in degrees applied Z, then X, then Y.
namespace UnityEngine
{
	[System.Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		// rotation = Y * X * Z.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AxisRadians(0f, 1f, 0f, y * Mathf.Deg2Rad) * AxisRadians(1f, 0f, 0f, x * Mathf.Deg2Rad) * AxisRadians(0f, 0f, 1f, z * Mathf.Deg2Rad);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// Each angle in 0..360, as Unity gives them.
		public Vector3 eulerAngles
		{
			get
			{
				// The rotation matrix R = Ry * Rx * Rz has m12 = -sin(x), m02 = sin(y) cos(x) and
				// m22 = cos(y) cos(x); z is then taken from Ry(-y) * R = Rx * Rz, which keeps the
				// three angles together when x is near +-90 and y alone is imprecise.
				double m00 = 1.0 - 2.0 * (y * y + z * z), m01 = 2.0 * (x * y - w * z), m02 = 2.0 * (x * z + w * y);
				double m12 = 2.0 * (y * z - w * x);
				double m20 = 2.0 * (x * z - w * y), m21 = 2.0 * (y * z + w * x), m22 = 1.0 - 2.0 * (x * x + y * y);
				double cx = System.Math.Sqrt(m02 * m02 + m22 * m22);
				double ex = System.Math.Atan2(-m12, cx);
				// At x = +-90 (gimbal lock) y carries the whole turn and z is 0.
				double ey = cx > 1e-6 ? System.Math.Atan2(m02, m22) : System.Math.Atan2(-m20, m00);
				double sy = System.Math.Sin(ey), cy = System.Math.Cos(ey);
				double ez = System.Math.Atan2(sy * m21 - cy * m01, cy * m00 - sy * m20);
				return new Vector3(Degrees360(ex), Degrees360(ey), Degrees360(ez));
			}
			set { this = Euler(value); }
		}

		// The rotation that turns Z onto forward and Y as near to upwards as it can.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f == Vector3.zero)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if (r == Vector3.zero)
			{
				// forward along upwards: the shortest turn of Z onto forward.
				Vector3 axis = Vector3.Cross(Vector3.forward, f).normalized;
				return axis == Vector3.zero ? identity : AxisRadians(axis.x, axis.y, axis.z, (float)System.Math.Acos(Mathf.Clamp(f.z, -1f, 1f)));
			}
			Vector3 u = Vector3.Cross(f, r);
			// The matrix with columns r, u, f, to a quaternion.
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			if (trace > 0f)
			{
				float s = Mathf.Sqrt(trace + 1f) * 2f;
				return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			if (m00 > m11 && m00 > m22)
			{
				float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
				return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22)
			{
				float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
				return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			float t = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
			return new Quaternion((m02 + m20) / t, (m12 + m21) / t, 0.25f * t, (m10 - m01) / t);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		// For a unit quaternion the inverse is the conjugate.
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		// t clamped to 0..1; along the shorter arc.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = Dot(a, b);
			if (dot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float wa, wb;
			if (dot > 0.9995f)
			{
				wa = 1f - t;
				wb = t;
			}
			else
			{
				float theta = (float)System.Math.Acos(dot);
				float sin = (float)System.Math.Sin(theta);
				wa = (float)System.Math.Sin((1f - t) * theta) / sin;
				wb = (float)System.Math.Sin(t * theta) / sin;
			}
			Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float n = Mathf.Sqrt(Dot(q, q));
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		// lhs * rhs applies rhs first, then lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			return new Vector3(
				(1f - 2f * (yy + zz)) * v.x + 2f * (xy - wz) * v.y + 2f * (xz + wy) * v.z,
				2f * (xy + wz) * v.x + (1f - 2f * (xx + zz)) * v.y + 2f * (yz - wx) * v.z,
				2f * (xz - wy) * v.x + 2f * (yz + wx) * v.y + (1f - 2f * (xx + yy)) * v.z);
		}

		// Unity's approximate equality: the dot product is above 1 - 1e-6.
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }

		static Quaternion AxisRadians(float ax, float ay, float az, float angle)
		{
			float s = (float)System.Math.Sin(angle * 0.5f);
			return new Quaternion(ax * s, ay * s, az * s, (float)System.Math.Cos(angle * 0.5f));
		}

		static float Degrees360(double radians)
		{
			float d = (float)(radians * (180.0 / System.Math.PI) % 360.0);
			if (d < 0f)
				d += 360f;
			return d >= 360f || d == 0f ? 0f : d;
		}
	}
}
