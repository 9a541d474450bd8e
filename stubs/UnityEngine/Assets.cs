// Stand-in for Unity's asset types (Unity engine): plain holders that keep what is set and draw,
// play or animate nothing. A placeholder loaded for an art file is blank.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
	}

	public sealed class AnimationClip : Object
	{
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public sealed class AudioClip : Object
	{
	}

	public class Material : Object
	{
	}

	public sealed class Shader : Object
	{
	}
}
