/*
 * Sets the color of the UITexture on the target object from an FsmColor, once on entry or each
 * frame while everyFrame is set. OnEnter finds and caches the component, and a missing object or
 * component logs a warning and ends the action. OnUpdate repeats the same assignment so a changing
 * color variable keeps driving the texture.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]
    public class NguiTextureSetColor : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(UITexture))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;
        [Tooltip("The texture path")]
        public FsmColor color;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        private UITexture _tex;

        public override void Reset()
        {
            gameObject = null;
            _tex = null;
            // Defaults to Color.black, which is opaque black (alpha 1).
            color = Color.black;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                LogWarning("no gameObject");
                Finish();
                return;
            }

            _tex = go.GetComponent<UITexture>();
            if (_tex == null)
            {
                LogWarning("no UILabel");
                Finish();
                return;
            }

            SetTexture();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            SetTexture();
        }

        void SetTexture()
        {
            _tex.color = color.Value;
        }
    }

}
