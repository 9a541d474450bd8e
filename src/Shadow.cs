/*
 * At Start, gives every child SkinnedMeshRenderer local bounds of a 4-unit cube centred on its
 * mesh's bounds.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
	void Start () {
		SkinnedMeshRenderer[] smr = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer r in smr)
		{
			r.localBounds = new Bounds(r.sharedMesh.bounds.center,new Vector3(4f,4f,4f));
		}
	}
}
