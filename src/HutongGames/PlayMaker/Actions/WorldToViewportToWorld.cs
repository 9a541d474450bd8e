/*
 * Maps a world position seen by one camera to the world position that sits at the same screen spot
 * for a second camera. The point goes to viewport coordinates through toViewport and back to world
 * coordinates through toWorld. The depth can be overridden at either step, and the result goes to
 * store.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Camera)]
    [Tooltip("Sets Field of View used by the Camera.")]
    public class WorldToViewportToWorld : FsmStateAction
    {
        [CheckForComponent(typeof(UnityEngine.Camera))]
        [RequiredField]
        public FsmOwnerDefault cameraToViewport;

        [CheckForComponent(typeof(UnityEngine.Camera))]
        [RequiredField]
        public FsmOwnerDefault cameraToWrold;

        [RequiredField]
        public FsmVector3 value;

        /// <summary>
        /// Viewport z is the distance in front of toWorld's camera. It is left unset by default, so
        /// the depth measured by the first camera carries over.
        /// </summary>
        public FsmFloat setViewPortZ;

        /// <summary>
        /// Reset sets this to 0, so by default the resulting z is forced to 0. Only marking it as
        /// None keeps the computed depth.
        /// </summary>
        public FsmFloat setZ;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmVector3 store;

        public bool everyFrame;

        Camera toViewport; /* 表示先的 Viewport 座標基準カメラ */
        Camera toWorld;    /* 表示先 World座標のカメラ */
        public override void Reset()
        {
            this.setZ = 0f;
            this.setViewPortZ = new FsmFloat { UseVariable = true };
            this.cameraToViewport = null;
            this.cameraToWrold = null;
            this.store = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            // Cameras are found only on entry. A target replaced while everyFrame runs is not
            // picked up.
            toViewport = Fsm.GetOwnerDefaultTarget(cameraToViewport).GetComponent<Camera>();
            toWorld = Fsm.GetOwnerDefaultTarget(cameraToWrold).GetComponent<Camera>();

            DoGetCameraFOV();


            if (!everyFrame)
            {
                Finish();
            }

        }

        public override void OnUpdate()
        {
            DoGetCameraFOV();
        }


        void DoGetCameraFOV()
        {

            // Without both cameras nothing is written, and store keeps its old value.
            if (toViewport == null || toWorld == null)
            {
                return;
            }


            var ViewPortPos  = toViewport.WorldToViewportPoint(this.value.Value);

            if(!this.setViewPortZ.IsNone){
                // With setViewPortZ 5, a point at viewport (0.5, 0.5) comes out 5 units in front
                // of toWorld, at the centre of its view.
                ViewPortPos.z = this.setViewPortZ.Value;
            }

            var  U2UPos = toWorld.ViewportToWorldPoint(ViewPortPos);

            if(!this.setZ.IsNone){
                U2UPos.z = this.setZ.Value;
            }

            store.Value = U2UPos;
        }
    }
}
