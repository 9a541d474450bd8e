/*
 * Assigns a sprite name to the UISprite on the target object, either once on entry or on every
 * update while everyFrame is set. OnEnter finds and caches the sprite before the first assignment.
 * A missing object or sprite logs a warning and finishes the action before anything is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]
    public class NguiSpriteSetSpriteName : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        public FsmString spriteName;
        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        private UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            spriteName = null;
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
            // With everyFrame set this runs on every update, so a changing spriteName variable is
            // followed frame by frame.
            uiSprite.spriteName = spriteName.Value;
        }
    }

}
