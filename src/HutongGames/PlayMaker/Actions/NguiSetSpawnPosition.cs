/*
 * Places the target so it appears on screen where the spawn object appears. It converts through
 * the camera under each object's root and keeps the target's own depth.
 */
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSetEventTarget.")]
	[ActionCategory("NGUI")]
	public class NguiSetSpawnPosition : FsmStateAction
	{
		public FsmGameObject targetObject;
		public FsmGameObject spawnObject;

		public override void Reset()
		{
			targetObject = null;
			spawnObject = null;
		}

		public override void OnEnter()
		{
			Transform from = targetObject.Value.transform;
			Transform to = spawnObject.Value.transform;
			Camera to_camera = to.root.GetComponentInChildren<Camera>();
			Camera from_camera = from.root.GetComponentInChildren<Camera>();
			// A spawn object at the centre of its camera's view gives (0.5, 0.5), which puts the
			// target at the centre of its own camera's view.
			Vector3 pos = to_camera.WorldToViewportPoint(to.position);
			Vector3 pos2 = from_camera.ViewportToWorldPoint(pos);
			pos2.z = from.position.z;
			from.position = pos2;
			Finish();
		}
	}
}
