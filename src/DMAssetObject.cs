/*
 * Wraps a GameObject asset and hands out clones of it as DMGameObject wrappers named after that
 * asset. The first clone is not registered, and each later clone adds a reference under the
 * asset's guid through DMAssetManager.AddAssetObject.
 */
using UnityEngine;
public class DMAssetObject :DMObject
{
	private bool IsInstantiate;

	public DMAssetObject(string guid,GameObject obj) : base(guid,obj)
	{
	}


	public GameObject gameObject
	{
		get{return mainObj as GameObject;}
	}
	
	/// <summary>
	/// All three public overloads go through here. On an exception the stack trace is stored and
	/// null is returned, so the DMInstantiate overload then skips parenting.
	/// </summary>
	private DMGameObject Instantiate(GameObject go)
	{
		//Instantiateの際にGameObjectラップする
		try
		{
			DMGameObject _go = DMGameObject.CreateGameObject(guid,go);
			//Instantiateの際に親オブジェクト名をそのまま名前に置く
			_go.name = gameObject.name;

			if(IsInstantiate)
			{DMAssetManager.instance.AddAssetObject(guid,_go.gameObject);}
			else
			{IsInstantiate = true;}
			return _go;
		}
		catch(System.Exception e)
		{
			FB2Resources.assetError = e.StackTrace;
		}
	return null;
	}
	
	public DMGameObject Instantiate()
	{
		return Instantiate(GameObject.Instantiate(gameObject) as GameObject);
	}

	public DMGameObject Instantiate(Vector3 coor,Quaternion angle)
	{
		return Instantiate(UnityEngine.Object.Instantiate(gameObject,coor,angle) as GameObject);
	}

	public DMGameObject Instantiate(DMInstantiate ins)
	{
		DMGameObject _go = Instantiate(UnityEngine.GameObject.Instantiate(gameObject) as GameObject);
		if(_go != null)
		{
			DMTransform.SetChild(ins.parent,_go.transform,ins.coor,ins.angle,ins.scale);
		}
		return _go;
	}

	/// <summary>
	/// Empty, so queuing this type on the release list has no effect.
	/// </summary>
	public override void ReleaseObject()
	{
	}
}
