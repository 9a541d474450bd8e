using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DMSimpleJSON
{
	// Base of every node. The base behaves as an empty leaf: Value is "", Count is 0, and reads by
	// key or index give a placeholder that equals null.
	public class JSONNode
	{
		/// <summary>
		/// Value substitutions for the parse in progress; JSON.Parse sets it and clears it
		/// afterward. JSONData's Value setter applies it.
		/// </summary>
		public static Dictionary<string, string> ReplaceDic = null;

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { }
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual void Add(JSONNode aItem)
		{
			Add("", aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return null;
		}

		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				if (bool.TryParse(Value, out v))
					return v;
				return !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		public override string ToString()
		{
			return "";
		}

		public virtual string ToString(string aPrefix)
		{
			return "";
		}

		public virtual void Serialize(BinaryWriter aWriter)
		{
		}

		// The text of a child inside a container. A null child (a failed parse stored by a
		// caller) is written as null, which reads back as the text "null".
		internal static string ChildToString(JSONNode aNode, string aPrefix)
		{
			if (ReferenceEquals(aNode, null))
				return "null";
			return aPrefix == null ? aNode.ToString() : aNode.ToString(aPrefix);
		}

		internal static void SerializeChild(JSONNode aNode, BinaryWriter aWriter)
		{
			if (ReferenceEquals(aNode, null))
				new JSONData("null").Serialize(aWriter);
			else
				aNode.Serialize(aWriter);
		}

		public static implicit operator JSONNode(string s)
		{
			// JSONData cannot hold null, so a null string stays a null node.
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return ReferenceEquals(d, null) ? null : d.Value;
		}

		// A real null or a placeholder for a missing key or index.
		private static bool IsMissing(object o)
		{
			if (o == null)
				return true;
			JSONLazyCreator lazy = o as JSONLazyCreator;
			return !ReferenceEquals(lazy, null) && !lazy.IsCreated;
		}

		/// <summary>
		/// A placeholder for a missing node equals null. Compared with a string, a node compares
		/// its Value (v["type"] == "scene"). Otherwise nodes compare by reference.
		/// </summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null)
				return IsMissing(a);
			if (ReferenceEquals(a, null))
				return IsMissing(b);
			string s = b as string;
			if (s != null)
				return a.Value == s;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal static string Escape(string aText)
		{
			if (aText == null)
				return "";
			StringBuilder result = new StringBuilder(aText.Length + 8);
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						if (c < ' ')
							result.Append("\\u").Append(((int)c).ToString("x4"));
						else
							result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Single pass over the text with a stack of open containers. Outside quotes the
		/// characters { } [ ] : , " are structure and whitespace is dropped. Every scalar, quoted or
		/// not, becomes new JSONData(text), so numbers, true, false and null keep their text and
		/// ReplaceDic applies to values; keys are kept as read. Returns the outermost container,
		/// or null when the text holds none (null, blank or plain text; text outside the container is
		/// passed over). Unbalanced brackets or quotes and a value without a key inside an object
		/// throw FormatException.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
				return null;

			Stack<JSONNode> stack = new Stack<JSONNode>();
			JSONNode ctx = null;
			JSONNode root = null;
			StringBuilder token = new StringBuilder();
			string tokenName = null;
			bool quoteMode = false;
			bool quoted = false;

			int i = 0;
			while (i < aJSON.Length)
			{
				char c = aJSON[i];
				if (quoteMode && c != '"' && c != '\\')
				{
					token.Append(c);
					++i;
					continue;
				}
				switch (c)
				{
					case '{':
					case '[':
						{
							if (!ReferenceEquals(root, null) && ReferenceEquals(ctx, null))
								throw new FormatException("JSON: text after the end at " + i);
							if (token.Length > 0 || quoted)
								throw new FormatException("JSON: unexpected " + c + " at " + i);
							JSONNode node = c == '{' ? (JSONNode)new JSONClass() : new JSONArray();
							if (!ReferenceEquals(ctx, null))
								AddParsed(ctx, tokenName, node);
							else
								root = node;
							stack.Push(node);
							ctx = node;
							tokenName = null;
						}
						break;

					case '}':
					case ']':
						{
							if (ReferenceEquals(ctx, null))
								throw new FormatException("JSON: unbalanced " + c + " at " + i);
							if ((c == '}') != (ctx is JSONClass))
								throw new FormatException("JSON: mismatched " + c + " at " + i);
							if (token.Length > 0 || quoted)
								AddParsed(ctx, tokenName, new JSONData(token.ToString()));
							else if (tokenName != null)
								throw new FormatException("JSON: key without a value at " + i);
							token.Length = 0;
							quoted = false;
							tokenName = null;
							stack.Pop();
							ctx = stack.Count > 0 ? stack.Peek() : null;
						}
						break;

					case ':':
						if (ReferenceEquals(ctx, null) || tokenName != null)
							throw new FormatException("JSON: unexpected : at " + i);
						tokenName = token.ToString();
						token.Length = 0;
						quoted = false;
						break;

					case ',':
						if (ReferenceEquals(ctx, null))
							throw new FormatException("JSON: unexpected , at " + i);
						if (token.Length > 0 || quoted)
							AddParsed(ctx, tokenName, new JSONData(token.ToString()));
						token.Length = 0;
						quoted = false;
						tokenName = null;
						break;

					case '"':
						if (ReferenceEquals(ctx, null))
							break;
						quoteMode = !quoteMode;
						quoted = true;
						break;

					case ' ':
					case '\t':
					case '\r':
					case '\n':
					case '\uFEFF':
						break;

					case '\\':
						{
							if (ReferenceEquals(ctx, null))
								break;
							++i;
							if (i >= aJSON.Length)
								throw new FormatException("JSON: escape at the end");
							char e = aJSON[i];
							switch (e)
							{
								case 't': token.Append('\t'); break;
								case 'r': token.Append('\r'); break;
								case 'n': token.Append('\n'); break;
								case 'b': token.Append('\b'); break;
								case 'f': token.Append('\f'); break;
								case 'u':
									if (i + 4 >= aJSON.Length)
										throw new FormatException("JSON: short \\u escape at " + i);
									token.Append((char)int.Parse(aJSON.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
									i += 4;
									break;
								default: token.Append(e); break;
							}
						}
						break;

					default:
						if (!ReferenceEquals(ctx, null))
							token.Append(c);
						break;
				}
				++i;
			}

			if (quoteMode)
				throw new FormatException("JSON: unclosed quote");
			if (!ReferenceEquals(ctx, null))
				throw new FormatException("JSON: unclosed " + (ctx is JSONClass ? "{" : "["));
			return root;
		}

		private static void AddParsed(JSONNode aParent, string aName, JSONNode aNode)
		{
			if (aParent is JSONClass)
			{
				if (aName == null)
					throw new FormatException("JSON: value without a key");
				aParent.Add(aName, aNode);
			}
			else
			{
				if (aName != null)
					throw new FormatException("JSON: key inside an array");
				aParent.Add(aNode);
			}
		}
	}
}
