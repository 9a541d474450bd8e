using UnityEngine;

/// <summary>
/// Sits on every instance built from a bundle prefab: keeps the asset GUID so the instance holds
/// one asset reference until Release, and wraps its material.
/// </summary>
public class DMGameObject : MonoBehaviour
{
	public string guid;
	private DMMaterial _material;
	private bool released;

	public static DMGameObject CreateGameObject(string guid, GameObject go)
	{
		DMGameObject dgo = go.GetComponent<DMGameObject>();
		if(dgo == null)
		{
			dgo = go.AddComponent<DMGameObject>();
		}
		dgo.guid = guid;
		return dgo;
	}

	public static DMGameObject Instantiate(DMGameObject src)
	{
		return Copied(src, Object.Instantiate(src.gameObject) as GameObject);
	}

	public static DMGameObject Instantiate(DMGameObject src, DMInstantiate ins)
	{
		DMGameObject dgo = Instantiate(src);
		DMTransform.SetChild(ins.parent, dgo.transform, ins.coor, ins.angle, ins.scale);
		return dgo;
	}

	public static DMGameObject Instantiate(DMGameObject src, Vector3 pos, Quaternion rot)
	{
		return Copied(src, Object.Instantiate(src.gameObject, pos, rot) as GameObject);
	}

	// Every copy holds one more reference to the asset it came from.
	static DMGameObject Copied(DMGameObject src, GameObject go)
	{
		DMGameObject dgo = CreateGameObject(src.guid, go);
		dgo.name = src.name;
		DMAssetManager.instance.AddAssetObject(src.guid, go);
		return dgo;
	}

	public void Release()
	{
		if(released)
			return;
		released = true;
		DMAssetManager.instance.DeleteAssetObject(guid, gameObject);
	}

	/// <summary>
	/// The material of the object's renderers; setting it puts it on every renderer.
	/// </summary>
	public DMMaterial material
	{
		get
		{
			if(_material == null)
			{
				Renderer rnr = GetComponentInChildren<Renderer>();
				if(rnr != null)
				{
					_material = new DMMaterial(rnr.sharedMaterial);
				}
			}
			return _material;
		}
		set
		{
			_material = value;
			ReallocMaterial();
		}
	}

	/// <summary>
	/// Binds the wrapped material again to every renderer, including ones added since it was set.
	/// </summary>
	public void ReallocMaterial()
	{
		if(_material == null)
			return;
		foreach(Renderer rnr in GetComponentsInChildren<Renderer>())
		{
			rnr.sharedMaterial = _material.material;
		}
	}
}
