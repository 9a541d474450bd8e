// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy, local and world position,
// rotation and scale, matrices, Find by name or path, and child enumeration.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_Children = new List<Transform>();
		Transform m_Parent;
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		/// <summary>
		/// This is internal here, though Unity's SetParent(Transform, bool) is public.
		/// </summary>
		internal void SetParent(Transform value, bool worldPositionStays)
		{
			if (ReferenceEquals(value, m_Parent))
				return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			Engine.ChangeActivation(gameObject, () =>
			{
				if (m_Parent != null)
					m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, this));
				m_Parent = value;
				if (value != null)
					value.m_Children.Add(this);
			});
			if (worldPositionStays)
			{
				localPosition = m_Parent == null ? pos : m_Parent.InverseTransformPoint(pos);
				localRotation = m_Parent == null ? rot : Quaternion.Inverse(m_Parent.rotation) * rot;
				Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		/// <summary>Sets the parent with no activation calls (while a copy is built).</summary>
		internal void Attach(Transform parent)
		{
			m_Parent = parent;
			parent.m_Children.Add(this);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform root
		{
			get { return m_Parent == null ? this : m_Parent.root; }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		/// <summary>
		/// A bad index throws the list's ArgumentOutOfRangeException here, while Unity throws a
		/// UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		/// <summary>A name, or a path "a/b" of names, among the children.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_Children)
				{
					if (c.gameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
				yield return m_Children[i];
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// This is internal here but public and read-only in Unity. It multiplies parent and local
		/// scales axis by axis and ignores rotation, while Unity derives it from the world matrix,
		/// so the two can differ under rotated, unevenly scaled parents.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				if (m_Parent == null)
					return m_LocalScale;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		/// <summary>
		/// This is internal here, though public in Unity.
		/// </summary>
		internal Vector3 InverseTransformPoint(Vector3 position)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
				rotation = Quaternion.LookRotation(dir);
		}
	}
}
