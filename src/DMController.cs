/*
 * Wraps a RuntimeAnimatorController as a DMObject and exposes it typed, or null when mainObj holds
 * another type.
 */
using UnityEngine;

public class DMController: DMObject
{
	public DMController(RuntimeAnimatorController ctrl) : base(ctrl)
	{}

	public DMController(string guid,RuntimeAnimatorController ctrl) : base(guid,ctrl)
	{}

	public RuntimeAnimatorController runtimeAnimatorController
	{
		get{return mainObj as RuntimeAnimatorController;}
	}
}
