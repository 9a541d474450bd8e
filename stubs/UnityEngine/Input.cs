// Stand-in for UnityEngine.Input (Unity engine): the values the host sets. A key or mouse
// button pressed or released by the host counts as down or up for the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();
		internal static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_ButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_ButtonsUp.Contains(button);
		}

		internal static void EndFrame()
		{
			s_KeysDown.Clear();
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
		}
	}
}
