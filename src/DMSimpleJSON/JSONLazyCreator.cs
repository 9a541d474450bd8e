using System.Collections.Generic;
using System.IO;

namespace DMSimpleJSON
{
	/// <summary>
	/// What a read of a missing key or index returns. It equals null, reads as "" and 0/false,
	/// and gives further placeholders from its indexers. The first write through it builds the
	/// node (JSONData for a value, JSONClass for a key write or a keyed Add, JSONArray for an index
	/// write or Add) and stores it in the parent under the key it was read with, so
	/// root["a"]["b"].AsBool = true creates both levels. Later reads and writes through the same
	/// placeholder go to that node. AsArray and AsObject create an empty container the same way.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		// null when the placeholder came from an index: the new node is then appended.
		private string m_Key;
		private JSONNode m_Created;

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		internal bool IsCreated
		{
			get { return !ReferenceEquals(m_Created, null); }
		}

		private void Set(JSONNode aVal)
		{
			m_Created = aVal;
			if (m_Key == null)
				m_Node.Add(aVal);
			else
				m_Node[m_Key] = aVal;
		}

		public override string Value
		{
			get { return IsCreated ? m_Created.Value : ""; }
			set
			{
				if (IsCreated)
					m_Created.Value = value;
				else if (value != null)
					Set(new JSONData(value));
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return IsCreated ? m_Created[aKey] : new JSONLazyCreator(this, aKey); }
			set
			{
				if (IsCreated)
				{
					m_Created[aKey] = value;
					return;
				}
				JSONClass node = new JSONClass();
				node[aKey] = value;
				Set(node);
			}
		}

		public override JSONNode this[int aIndex]
		{
			get { return IsCreated ? m_Created[aIndex] : new JSONLazyCreator(this, null); }
			set
			{
				if (IsCreated)
				{
					m_Created[aIndex] = value;
					return;
				}
				JSONArray node = new JSONArray();
				node.Add(value);
				Set(node);
			}
		}

		public override void Add(JSONNode aItem)
		{
			if (IsCreated)
			{
				m_Created.Add(aItem);
				return;
			}
			JSONArray node = new JSONArray();
			node.Add(aItem);
			Set(node);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (IsCreated)
			{
				m_Created.Add(aKey, aItem);
				return;
			}
			JSONClass node = new JSONClass();
			node.Add(aKey, aItem);
			Set(node);
		}

		public override int Count
		{
			get { return IsCreated ? m_Created.Count : 0; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return IsCreated ? m_Created.Childs : base.Childs; }
		}

		public override JSONNode Remove(string aKey)
		{
			return IsCreated ? m_Created.Remove(aKey) : null;
		}

		public override JSONNode Remove(int aIndex)
		{
			return IsCreated ? m_Created.Remove(aIndex) : null;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			return IsCreated ? m_Created.Remove(aNode) : null;
		}

		// An empty container, created and attached under the missing key, as a write would.
		public override JSONArray AsArray
		{
			get
			{
				if (!IsCreated)
					Set(new JSONArray());
				return m_Created.AsArray;
			}
		}

		public override JSONClass AsObject
		{
			get
			{
				if (!IsCreated)
					Set(new JSONClass());
				return m_Created.AsObject;
			}
		}

		public override string ToString()
		{
			return IsCreated ? m_Created.ToString() : "";
		}

		public override string ToString(string aPrefix)
		{
			return IsCreated ? m_Created.ToString(aPrefix) : "";
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			if (IsCreated)
				m_Created.Serialize(aWriter);
		}
	}
}
