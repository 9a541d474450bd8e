/*
 * Wraps an AnimationClip as a DMObject, with or without a guid.
 */
using UnityEngine;
public class DMAnimation: DMObject
{
	public DMAnimation(AnimationClip ani) : base(ani)
	{}

	public DMAnimation(string guid,AnimationClip ani) : base(guid,ani)
	{}
}
