// Stand-in for Unity's immediate-mode GUI and gizmos (Unity engine): nothing is drawn and no
// one clicks, so a button is never pressed and a field or slider returns the value it shows.
namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static bool Button(Rect position, string text)
		{
			return false;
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
