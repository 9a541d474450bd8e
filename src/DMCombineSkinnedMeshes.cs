using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On character and catcher prefabs: puts the mesh parts together into one skinned renderer on
/// this object, with a material a part, copied from the scene material of the part's key, and the
/// part's texture (or its replacement).
/// </summary>
public class DMCombineSkinnedMeshes : MonoBehaviour
{
	private List<DMMaterial> materials = new List<DMMaterial>();

	public void CombineMeshSkins(DMMeshSkin.MeshSkin[] skins, Dictionary<string, Material> sceneMaterialKeys)
	{
		SkinnedMeshRenderer rnr = GetComponent<SkinnedMeshRenderer>();
		if(rnr == null)
		{
			rnr = gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		materials.Clear();
		Material[] mats = new Material[skins.Length];
		for(int i = 0; i < skins.Length; i++)
		{
			Material key;
			sceneMaterialKeys.TryGetValue(skins[i].material, out key);
			DMMaterial mat = new DMMaterial(key != null ? new Material(key) : new Material(Shader.Find(skins[i].material)));
			mat.material.name = skins[i].name;
			if(!string.IsNullOrEmpty(skins[i].textureGuid))
			{
				mat.LoadTexture("_MainTex", skins[i].textureGuid);
			}
			materials.Add(mat);
			mats[i] = mat.material;
		}
		rnr.materials = mats;
	}
}
