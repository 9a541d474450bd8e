using UnityEngine;

public class DMCamera
{
	/// <summary>
	/// Puts the target camera where the source camera stands, looking the same way with the same
	/// field of view.
	/// </summary>
	public static void SetSpawnCamera(Camera target, Camera source)
	{
		target.transform.position = source.transform.position;
		target.transform.rotation = source.transform.rotation;
		target.fieldOfView = source.fieldOfView;
	}
}
