using UnityEngine;

public class DMLight
{
	/// <summary>
	/// The light whose direction casts the shadows.
	/// </summary>
	public static Transform shadowTM;

	public static void SetShadowTM(Transform tm)
	{
		shadowTM = tm;
	}
}
