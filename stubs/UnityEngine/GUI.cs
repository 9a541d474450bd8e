// Stand-in for Unity's immediate-mode GUI and gizmos (Unity engine): nothing is drawn. The
// engine calls OnGUI once a frame; a button that the host pressed by its text (Engine.PressButton)
// is pressed in that pass, and a field or slider returns the value it shows.
namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>The text of the button the host pressed for this frame's GUI pass.</summary>
		internal static string s_Pressed;

		/// <summary>True once, for the first button drawn with the pressed text.</summary>
		public static bool Button(Rect position, string text)
		{
			if (s_Pressed == null || s_Pressed != text)
				return false;
			s_Pressed = null;
			return true;
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return value;
		}

		/// <summary>Runs the window's function for its contents, as the GUI pass does.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func(id);
			return clientRect;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
