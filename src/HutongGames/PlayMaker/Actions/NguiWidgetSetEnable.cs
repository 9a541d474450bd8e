/*
 * Enables or disables the UIWidget on a game object from a boolean string read under a JSON key,
 * or its UIWidgetContainer when there is no widget.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("NguiSerializeList.")]
    public class NguiWidgetSetEnable : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject wiget;
        [RequiredField]
        public FsmString jsValue;

        public override void Reset()
        {
            wiget = null;
            jsValue = null;
        }

        public override void OnEnter()
        {
            bool vaild = false;
            // bool.TryParse accepts "true" or "false" in any case; anything else leaves vaild
            // false, so the component is disabled.
            bool.TryParse(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm) , out vaild);
            UIWidget wig = wiget.Value.GetComponent<UIWidget>();
            if(wig != null)
            {
                wig.enabled = vaild;
            }
            else
            {
                UIWidgetContainer cont = wiget.Value.GetComponent<UIWidgetContainer>();
                if(cont != null)
                    cont.enabled = vaild;
            }
            Finish();
        }
    }

}
