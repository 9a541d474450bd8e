// Stand-in for NGUI's NGUITools and NGUIMath: the sound volume setting, and the world-space
// bounds of the widgets under a transform.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The volume of NGUI's interface sounds, 0 to 1.</summary>
	public static float soundVolume { get; set; } = 1f;
}

public static class NGUIMath
{
	/// <summary>
	/// The box around the corners of the enabled widgets on trans and under it (each a
	/// width x height rectangle centred on its transform), in world space; with none, an empty box
	/// at trans.
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null)
			return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			Matrix4x4 m = w.transform.localToWorldMatrix;
			float x = w.width * 0.5f, y = w.height * 0.5f;
			Vector3[] corners = { new Vector3(-x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f) };
			foreach (Vector3 c in corners)
			{
				Vector3 p = m.MultiplyPoint3x4(c);
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		if (!any)
			return new Bounds(trans.position, Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
