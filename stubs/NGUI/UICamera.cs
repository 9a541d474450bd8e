// Stand-in for NGUI's UICamera: the event sender. Notify is how input reaches a widget (a click is
// Notify(go, "OnClick", null)); the host calls it for a touch. No rays are cast.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Sends funcName to go's behaviours, unless UIButton.blockWidget is set and go is neither its
	/// object nor under it: then the input is blocked.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		UIWidgetContainer block = UIButton.blockWidget;
		if (block != null && !IsUnder(go.transform, block.transform))
			return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	static bool IsUnder(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
			if (t == root)
				return true;
		return false;
	}
}
