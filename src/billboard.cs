/*
 * Each LateUpdate, turns this object to face a camera, Camera.main if none is set; fixedY levels
 * the target.
 */
using UnityEngine;

public class billboard : MonoBehaviour {
	public Camera CameraToLookAt;
	public bool fixedY;
	void LateUpdate()
	{
		if(CameraToLookAt==null)
			CameraToLookAt=Camera.main;
		if(fixedY)
		{
			Vector3 camPos=CameraToLookAt.transform.position;
			camPos.y=transform.position.y;
			transform.LookAt(camPos);
		}
		else
		{
			transform.LookAt(CameraToLookAt.transform.position);

		}
	}
}
