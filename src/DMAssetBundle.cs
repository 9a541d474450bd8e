/*
 * Pairs an AssetBundle with a GameObject, both set once in the constructor.
 */
using UnityEngine;

public class DMAssetBundle
{
	public AssetBundle bundle;
	public GameObject loadObj;
	public DMAssetBundle(AssetBundle bundle,GameObject loadObj)
	{
		this.bundle = bundle;
		this.loadObj = loadObj;
	}
}
