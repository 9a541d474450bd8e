using UnityEngine;

/// <summary>
/// Transform helpers: parenting with a local pose (a null parent is the scene root), a deep search
/// by name, and switching children.
/// </summary>
public static class DMTransform
{
	public static void SetChild(Transform parent, Transform child, Vector3 localPos, Quaternion localRot)
	{
		child.parent = parent;
		child.localPosition = localPos;
		child.localRotation = localRot;
	}

	public static void SetChild(Transform parent, Transform child, Vector3 localPos, Quaternion localRot, Vector3 localScale)
	{
		SetChild(parent, child, localPos, localRot);
		child.localScale = localScale;
	}

	/// <summary>
	/// Searches all descendants, depth first, where FindChild looks at direct children only.
	/// </summary>
	public static Transform SerachChild(Transform root, string name)
	{
		foreach(Transform child in root)
		{
			if(child.name == name)
				return child;
			Transform found = SerachChild(child, name);
			if(found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The children are taken off at once, so a child set right after is the only one left.
	/// </summary>
	public static void DestroyAllChilds(Transform parent)
	{
		for(int i = parent.childCount - 1; i >= 0; i--)
		{
			Transform child = parent.GetChild(i);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	public static void SetChildActive(Transform parent, bool active)
	{
		foreach(Transform child in parent)
		{
			child.gameObject.SetActive(active);
		}
	}

	public static void SetChildAllActive(this Transform parent, bool active)
	{
		foreach(Transform child in parent)
		{
			child.gameObject.SetActive(active);
			child.SetChildAllActive(active);
		}
	}

	public static void SetChildMonoBehaviourEnable<T>(Transform parent, bool enable) where T : MonoBehaviour
	{
		foreach(Transform child in parent)
		{
			foreach(T behaviour in child.GetComponents<T>())
			{
				behaviour.enabled = enable;
			}
			SetChildMonoBehaviourEnable<T>(child, enable);
		}
	}
}
