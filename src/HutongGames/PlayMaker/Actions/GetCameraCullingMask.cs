/*
 * Copies a Camera's cullingMask into store, once or every frame if everyFrame is set. The mask is
 * a bit field with one bit per layer, so a value of 1 means only layer 0 is rendered.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Sets Field of View used by the Camera.")]
	[ActionCategory(ActionCategory.Camera)]
	public class GetCameraCullingMask : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		public FsmInt store;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			store = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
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
			// The owner is resolved directly from OwnerOption. If the object or its Camera is
			// missing, store keeps its last value.
			var go = gameObject.OwnerOption == OwnerDefaultOption.UseOwner? Owner : gameObject.GameObject.Value;
			
			if (go == null)
				return;
			
			var camera = go.GetComponent<Camera>();
			
			if (camera == null)
			{
				LogError("Missing Camera Component!");
				return;
			}
			
			store.Value = camera.cullingMask;
		}
	}
}
