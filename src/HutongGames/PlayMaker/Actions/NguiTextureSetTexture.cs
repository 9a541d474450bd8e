/*
 * Takes the string stored under the jsName key and hands it, together with the UITexture on the
 * target object, to FB2Resources.LoadTexture. SetTexture remembers the last key it used and skips
 * the call while the key is unchanged, so everyFrame mode calls again only after the key changes.
 * OnEnter clears that record, so each entry into the state makes the call once for a new key.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]
    public class NguiTextureSetTexture : FsmStateAction
    {
        [Tooltip("The GameObject on which there is a UILabel")]
        [RequiredField]
        [CheckForComponent(typeof(UITexture))]
        public FsmOwnerDefault gameObject;
        [Tooltip("The texture path")]
        public FsmString jsName;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        private UITexture _tex;
        /// <summary>
        /// Holds the last key loaded since the state was entered, so a texture is fetched only when
        /// the key changes.
        /// </summary>
        string oldTex = string.Empty;
        public override void Reset()
        {
            gameObject = null;
            _tex = null;
            jsName = string.Empty;
        }

        public override void OnEnter()
        {
            oldTex = string.Empty;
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
            // The check compares the key, not the value looked up under it, so new content under
            // an unchanged key is not passed on again.
            if(oldTex == jsName.Value) return;
            FB2Resources.LoadTexture(JsonPlaymaker.GetStringFromKey(jsName.Value, Fsm), _tex);
            oldTex = jsName.Value;
        }
    }

}
