// Stand-in for UnityEngine.Matrix4x4 (Unity engine): the math only.
// Column vectors (M * v), fields m[row][column], stored column by column as in Unity.
namespace UnityEngine
{
	[System.Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		// The elements in storage order (row + column * 4), and back.
		float[] Cells()
		{
			return new float[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };
		}

		static Matrix4x4 FromCells(float[] e)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = e[0]; m.m10 = e[1]; m.m20 = e[2]; m.m30 = e[3];
			m.m01 = e[4]; m.m11 = e[5]; m.m21 = e[6]; m.m31 = e[7];
			m.m02 = e[8]; m.m12 = e[9]; m.m22 = e[10]; m.m32 = e[11];
			m.m03 = e[12]; m.m13 = e[13]; m.m23 = e[14]; m.m33 = e[15];
			return m;
		}

		public static Matrix4x4 identity
		{
			get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
		}

		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 cx = q * new Vector3(s.x, 0f, 0f), cy = q * new Vector3(0f, s.y, 0f), cz = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
			m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
			m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
			return m;
		}

		// Gauss-Jordan elimination; a singular matrix gives the zero matrix, as in Unity.
		public Matrix4x4 inverse
		{
			get
			{
				float[] e = Cells();
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
						a[r, c] = e[r + c * 4];
					a[r, r + 4] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
						if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[p, c]))
							p = r;
					if (System.Math.Abs(a[p, c]) < 1e-12)
						return new Matrix4x4();
					for (int k = 0; k < 8; k++)
					{
						double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
					}
					double d = a[c, c];
					for (int k = 0; k < 8; k++)
						a[c, k] /= d;
					for (int r = 0; r < 4; r++)
					{
						if (r == c)
							continue;
						double f = a[r, c];
						for (int k = 0; k < 8; k++)
							a[r, k] -= f * a[c, k];
					}
				}
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						e[r + c * 4] = (float)a[r, c + 4];
				return FromCells(e);
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			float[] a = lhs.Cells(), b = rhs.Cells(), e = new float[16];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					e[r + c * 4] = a[r] * b[c * 4] + a[r + 4] * b[1 + c * 4] + a[r + 8] * b[2 + c * 4] + a[r + 12] * b[3 + c * 4];
			return FromCells(e);
		}

		// With the projective divide by w.
		public Vector3 MultiplyPoint(Vector3 p)
		{
			float w = 1f / (m30 * p.x + m31 * p.y + m32 * p.z + m33);
			return new Vector3(
				(m00 * p.x + m01 * p.y + m02 * p.z + m03) * w,
				(m10 * p.x + m11 * p.y + m12 * p.z + m13) * w,
				(m20 * p.x + m21 * p.y + m22 * p.z + m23) * w);
		}

		// Affine: the bottom row is taken as 0 0 0 1.
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		// Direction: no translation.
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}
	}
}
