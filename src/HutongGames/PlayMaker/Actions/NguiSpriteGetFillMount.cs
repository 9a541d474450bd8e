/*
 * Reads the fill amount of the UISprite on the target object into a float variable and, when a key
 * is set, also stores it as a string under that JSON key. OnEnter finds and caches the sprite,
 * reads once, and finishes unless everyFrame keeps OnUpdate reading each frame. A missing object
 * or sprite logs a warning and finishes without storing anything.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]
    public class NguiSpriteGetFillMount : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;
        public FsmString storeJs;
        [UIHint(UIHint.Variable)]
        public FsmFloat store;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// Cached in OnEnter so that per-frame reads skip the component lookup.
        /// </summary>
        private UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            storeJs = "/JS/";
            store = null;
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

            uiSprite = go.GetComponent<UISprite>();
            if (uiSprite == null)
            {
                LogWarning("no UILabel");
                Finish();
                return;
            }

            SetColor();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            SetColor();
        }

        void SetColor()
        {
            // The key is optional; the string form comes from float.ToString() and follows the
            // current culture's formatting.
            if (!storeJs.IsNone)
            {
                JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, uiSprite.fillAmount.ToString());
            }
            store.Value = uiSprite.fillAmount;
        }
    }

}
