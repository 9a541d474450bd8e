using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DMSimpleJSON
{
	// JSON array: an ordered list of nodes.
	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		/// <summary>
		/// Reading outside the range gives a placeholder that appends when written; writing
		/// outside the range appends.
		/// </summary>
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this, null);
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}

		// An array has no keys: a read gives a placeholder and a write appends.
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { m_List.Add(value); }
		}

		public override int Count
		{
			get { return m_List.Count; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count)
				return null;
			JSONNode node = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return node;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			int index = m_List.FindIndex(n => ReferenceEquals(n, aNode));
			return index < 0 ? null : Remove(index);
		}

		/// <summary>
		/// The index of the first child whose Value equals s, or -1.
		/// </summary>
		public int FindString(string s)
		{
			return m_List.FindIndex(n => !ReferenceEquals(n, null) && n.Value == s);
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (JSONNode node in m_List)
					yield return node;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; ++i)
			{
				if (i > 0)
					result.Append(",");
				result.Append(ChildToString(m_List[i], null));
			}
			result.Append("]");
			return result.ToString();
		}

		public override string ToString(string aPrefix)
		{
			if (m_List.Count == 0)
				return "[]";
			StringBuilder result = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; ++i)
			{
				if (i > 0)
					result.Append(",");
				result.Append("\n").Append(aPrefix).Append("   ");
				result.Append(ChildToString(m_List[i], aPrefix + "   "));
			}
			result.Append("\n").Append(aPrefix).Append("]");
			return result.ToString();
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			foreach (JSONNode node in m_List)
				SerializeChild(node, aWriter);
		}
	}
}
