/*
 * Computes a world-space offset from fromObject to the point where toObject would appear in
 * fromCamera's view, taken at fromObject's depth. OnEnter caches both cameras and both object
 * transforms. DoGetCameraFOV recomputes the offset from their current positions once, or every
 * frame if everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Sets Field of View used by the Camera.")]
	[ActionCategory(ActionCategory.Camera)]
	public class GetDistanceFromCameras : FsmStateAction
	{
		
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		public FsmOwnerDefault fromCamera;
		
		[RequiredField]
		public FsmGameObject fromObject;
		
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		public FsmOwnerDefault toCamera;
		
		[RequiredField]
		public FsmGameObject toObject;
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmVector3 store;
		
		public bool everyFrame;
		
		private Camera toViewport;
		private Camera fromViewport;
		private Transform toTm;
		private Transform fromTm;
		
		
		public override void Reset()
		{
			fromCamera = null;
			fromObject = null;
			toCamera = null;
			toObject = null;
			store = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			GameObject go = base.Fsm.GetOwnerDefaultTarget(fromCamera);
			// A missing camera object returns without finishing. DoGetCameraFOV then keeps
			// returning because a cached camera stays null.
			if(!go)
				return;
			
			fromViewport = go.GetComponent<Camera>();
			
			go = base.Fsm.GetOwnerDefaultTarget(toCamera);
			if(!go)
				return;
			
			toViewport = go.GetComponent<Camera>();
			
			toTm = toObject.Value.transform;
			fromTm = fromObject.Value.transform;
			DoGetCameraFOV();
			
			if (!everyFrame)
				Finish();
		}
		
		public override void OnUpdate()
		{
			DoGetCameraFOV();
		}
	
		void DoGetCameraFOV()
		{
			
			if (toViewport == null || fromViewport == null)
			{
				return;
			}
			// The x and y viewport coordinates of toObject are kept. z is replaced by fromObject's
			// distance along fromCamera's forward axis, so the point is put back at that depth.
			// Example: if both objects sit at their own camera's view centre, the result is zero.
			Vector3 screenPos = toViewport.WorldToViewportPoint(toTm.position);
	
			screenPos.z = Vector3.Dot(fromViewport.transform.forward, fromTm.position - fromViewport.transform.position);
			
			Vector3 dist = fromViewport.ViewportToWorldPoint(screenPos)  - fromTm.position;
			store.Value = dist;

		}
	}
}
