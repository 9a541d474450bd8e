/*
 * Wraps a Texture as a DMObject, optionally tagged with a GUID; the texture property casts the
 * stored main object back to Texture.
 */
using UnityEngine;

public class DMTexture : DMObject
{
	public Texture texture { get { return mainObj as Texture;}}
	public DMTexture(string guid, Texture tex) : base(guid, tex) {}
	public DMTexture(Texture tex) : base(tex) {}

	public DMTexture(DMTexture tex) : base(tex.guid, tex.mainObj as Texture) {}

	public override void ReleaseObject() {
		if(string.IsNullOrEmpty(guid)) {
			base.ReleaseObject();
		} else {
			base.ReleaseObject();
		}
	}
}
