/*
 * Computes the on-screen rectangle of a widget and its children through the UI camera and stores
 * it in a Rect variable, once, on entering the state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("NguiSerializeList.")]
    public class NguiWidgetGetScreenRect : FsmStateAction
    {
        [RequiredField]
        public UICamera uiCamera;
        [RequiredField]
        public FsmGameObject wiget;
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmRect rect;

        public override void Reset()
        {
            uiCamera = null;
            wiget = null;
            rect = null;
        }

        public override void OnEnter()
        {
            Bounds bo = NGUIMath.CalculateAbsoluteWidgetBounds(wiget.Value.transform);
            Camera cam = uiCamera.GetComponent<Camera>();
            // The bounds' min and max corners are projected at z 0.
            Vector3 minP = cam.WorldToScreenPoint(new Vector3(bo.min.x , bo.min.y , 0));
            Vector3 maxP = cam.WorldToScreenPoint(new Vector3(bo.max.x, bo.max.y, 0));
            // Screen points have a bottom-left origin, so the top edge is flipped to a top-left
            // origin; for example, on a 1080-high screen a maxP.y of 800 gives y 280.
            rect.Value = new Rect(minP.x, Screen.height - maxP.y, maxP.x - minP.x, maxP.y - minP.y);
            Finish();
        }
    }

}
