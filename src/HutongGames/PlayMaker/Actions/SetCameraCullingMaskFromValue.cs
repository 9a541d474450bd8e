/*
 * Writes an integer to a camera's cullingMask, the layer bitmask, on the owner or on a chosen
 * object. It does this once, or every frame while the state is active when everyFrame is set.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Camera)]
    [Tooltip("Sets Field of View used by the Camera.")]
    public class SetCameraCullingMaskFromValue : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(UnityEngine.Camera))]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmInt cullingMask;

        /// <summary>
        /// When true, OnEnter does not call Finish, so OnUpdate keeps applying the value.
        /// </summary>
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;

			cullingMask = 0;
			everyFrame = false;

		}

		public override void OnEnter()
        {
            DoSetCameraFOV();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoSetCameraFOV();
        }

        /// <summary>
        /// In spite of its name, this writes the culling mask. A value of 5 (binary 101) renders
        /// layers 0 and 2.
        /// </summary>
        void DoSetCameraFOV()
        {
            var go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;

            // A missing object is skipped silently. A missing Camera is logged.
            if (go == null)
            {
                return;
            }
            var camera = go.GetComponent<UnityEngine.Camera>();

            if (camera == null)
            {
                LogError("Missing Camera Component!");
                return;
            }

			camera.cullingMask = cullingMask.Value;
        }
    }
}
