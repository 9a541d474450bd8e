/*
 * Sends a Unity message to the owner-default target and passes the JSON node found at jsValue as
 * the message argument. When no node exists at that path, an empty JSONClass is written there
 * first and the lookup is repeated. Sending happens once in OnEnter, which then finishes, and
 * OnExit removes the captured Fsm from JsonPlaymaker.jsonList.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Sends a Message to a Game Object. See Unity docs for SendMessage.")]
    public class JsSendMessage : FsmStateAction
    {
        public enum MessageType
        {
            SendMessage,
            SendMessageUpwards,
            BroadcastMessage,
        }

        [RequiredField]
        [Tooltip("GameObject that sends the message.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Where to send the message.\nSee Unity docs.")]
        public MessageType delivery;

        [Tooltip("Send options.\nSee Unity docs.")]
        public SendMessageOptions options;

        [RequiredField]
        public FsmString jsFunctionCall;

        [RequiredField]
        public FsmString jsValue;

        /// <summary>
        /// Captured in OnEnter before sending and cleared in OnExit; the lookups in DoSendMessage
        /// rely on it already being set.
        /// </summary>
        private Fsm instID;

        public override void Reset()
        {
            gameObject      = null;
            delivery        = MessageType.SendMessage;
            options         = SendMessageOptions.DontRequireReceiver;
            jsFunctionCall  = "";
            jsValue         = "/JS/";
            instID          = null;
        }

        public override void OnEnter()
        {
            instID = Fsm;
            DoSendMessage();

            Finish();
        }

        private void DoSendMessage()
        {
            var obj = Fsm.GetOwnerDefaultTarget(gameObject);
            // With no target, no message is sent and no empty node is created.
            if (obj == null)
            {
                return;
            }

            object  node    = JsonPlaymaker.GetJsonFromKey( jsValue.Value, instID );
            if( node == null ) {
                JsonPlaymaker.SetJsonFromKey( Fsm, jsValue.Value, new JSONClass() );
                node    = JsonPlaymaker.GetJsonFromKey( jsValue.Value, instID );
                if( node == null )
                    return;
            }

            // SendMessage reaches the target only, SendMessageUpwards also reaches its ancestors,
            // and BroadcastMessage also reaches its children. The options value decides whether a
            // missing receiver is an error.
            switch( delivery ) {
                case MessageType.SendMessage:
                    obj.SendMessage(jsFunctionCall.Value, node, options);
                    break;

                case MessageType.SendMessageUpwards:
                    obj.SendMessageUpwards(jsFunctionCall.Value, node, options);
                    break;

                case MessageType.BroadcastMessage:
                    obj.BroadcastMessage(jsFunctionCall.Value, node, options);
                    break;
            }
        }

        public override void OnExit()
        {
            if (instID != null)
                JsonPlaymaker.jsonList.Remove(instID);
            instID = null;
        }
    }
}
