using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// Wraps a loaded asset. Built with a GUID it holds one reference in DMAssetManager and gives it
/// back once on ReleaseObject; without a GUID it is a plain wrapper with no counting.
/// </summary>
public class DMObject
{
	public static string langCode = string.Empty;
	public static JSONClass langPath;

	private string _guid;
	private Object _mainObj;
	private bool released;
	private DMAssetManager assetMng;

	public string guid { get { return _guid; } }
	public Object mainObj { get { return _mainObj; } }

	public DMObject(Object obj)
	{
		_mainObj = obj;
	}

	public DMObject(string guid, Object obj)
	{
		_guid = guid;
		_mainObj = obj;
		assetMng = DMAssetManager.instance;
		if(!string.IsNullOrEmpty(guid) && obj != null && assetMng != null)
		{
			assetMng.AddAssetObject(guid, obj);
		}
	}

	/// <summary>
	/// A wrapper dropped without a release is handed to the asset manager, which releases it on the
	/// main thread in Update.
	/// </summary>
	~DMObject()
	{
		if(!released && !string.IsNullOrEmpty(_guid) && assetMng != null)
		{
			assetMng.AddReleaseList(this);
		}
	}

	public virtual void ReleaseObject()
	{
		if(released)
			return;
		released = true;
		if(!string.IsNullOrEmpty(_guid) && assetMng != null)
		{
			assetMng.DeleteAssetObject(_guid, _mainObj);
		}
	}
}
