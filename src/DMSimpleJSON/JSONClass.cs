using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DMSimpleJSON
{
	// JSON object. Keys keep the order in which they were first added; replacing a value keeps
	// its position and removing a key closes the gap.
	public class JSONClass : JSONNode
	{
		// m_Keys holds the order. m_Dict is rebuilt on every removal, because a Dictionary fills
		// a removed entry's slot with the next key added and would then enumerate that key out of
		// order. A Dictionary that has only ever been added to enumerates in insertion order, so
		// Dict (which callers iterate directly) always follows m_Keys.
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		private List<string> m_Keys = new List<string>();

		/// <summary>
		/// The key/value pairs in insertion order, for reading. Change the object through its own
		/// members, not through this dictionary.
		/// </summary>
		public Dictionary<string, JSONNode> Dict
		{
			get { return m_Dict; }
		}

		public bool ContainsKey(string aKey)
		{
			return aKey != null && m_Dict.ContainsKey(aKey);
		}

		/// <summary>
		/// The key at an insertion position, or null outside the range.
		/// </summary>
		public string GetKey(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Keys.Count)
				return null;
			return m_Keys[aIndex];
		}

		/// <summary>
		/// True when the key was there and is now removed.
		/// </summary>
		public bool RemoveKey(string aKey)
		{
			if (!ContainsKey(aKey))
				return false;
			Remove(aKey);
			return true;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && m_Dict.TryGetValue(aKey, out node))
					return node;
				return new JSONLazyCreator(this, aKey);
			}
			set
			{
				Put(aKey ?? NewKey(), value);
			}
		}

		/// <summary>
		/// By insertion position. Reading outside the range gives a placeholder; writing outside it
		/// adds the node under a generated key.
		/// </summary>
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return new JSONLazyCreator(this, null);
				return m_Dict[m_Keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					Add(value);
				else
					m_Dict[m_Keys[aIndex]] = value;
			}
		}

		public override int Count
		{
			get { return m_Keys.Count; }
		}

		/// <summary>
		/// An existing key gets the new value in its old position; a null or empty key gets a
		/// generated unique key.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			Put(string.IsNullOrEmpty(aKey) ? NewKey() : aKey, aItem);
		}

		private void Put(string aKey, JSONNode aItem)
		{
			if (!m_Dict.ContainsKey(aKey))
				m_Keys.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		private string NewKey()
		{
			string key;
			do
			{
				key = Guid.NewGuid().ToString();
			}
			while (m_Dict.ContainsKey(key));
			return key;
		}

		/// <summary>
		/// Returns the removed node, or null when the key is missing.
		/// </summary>
		public override JSONNode Remove(string aKey)
		{
			JSONNode node;
			if (aKey == null || !m_Dict.TryGetValue(aKey, out node))
				return null;
			m_Keys.Remove(aKey);
			Rebuild();
			return node;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Keys.Count)
				return null;
			return Remove(m_Keys[aIndex]);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				if (ReferenceEquals(pair.Value, aNode))
					return Remove(pair.Key);
			}
			return null;
		}

		// A fresh dictionary in m_Keys order. The old one is left untouched, so a caller still
		// iterating it is not disturbed.
		private void Rebuild()
		{
			Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>(m_Keys.Count);
			foreach (string key in m_Keys)
				dict.Add(key, m_Dict[key]);
			m_Dict = dict;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
					yield return pair.Value;
			}
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			return m_Dict.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				if (result.Length > 1)
					result.Append(",");
				result.Append("\"").Append(Escape(pair.Key)).Append("\":");
				result.Append(ChildToString(pair.Value, null));
			}
			result.Append("}");
			return result.ToString();
		}

		public override string ToString(string aPrefix)
		{
			if (m_Keys.Count == 0)
				return "{}";
			StringBuilder result = new StringBuilder("{");
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				if (!first)
					result.Append(",");
				first = false;
				result.Append("\n").Append(aPrefix).Append("   \"").Append(Escape(pair.Key)).Append("\" : ");
				result.Append(ChildToString(pair.Value, aPrefix + "   "));
			}
			result.Append("\n").Append(aPrefix).Append("}");
			return result.ToString();
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Keys.Count);
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				aWriter.Write(pair.Key);
				SerializeChild(pair.Value, aWriter);
			}
		}
	}
}
