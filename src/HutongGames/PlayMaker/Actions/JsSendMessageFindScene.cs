/*
 * Sends a Unity message either to the owner or to a scene object found by name, with or without a
 * JSON node as the argument. An empty gameObject name selects the owner; otherwise GameObject.Find
 * looks the object up. An empty jsValue sends the message with no argument; otherwise the node at
 * that path is passed. Everything happens once in OnEnter, which then finishes, and OnExit removes
 * the captured Fsm from JsonPlaymaker.jsonList.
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
    public class JsSendMessageFindScene : FsmStateAction {
        public enum MessageType {
            SendMessage,
            SendMessageUpwards,
            BroadcastMessage,
        }

        [RequiredField]
        [Tooltip("GameObject that sends the message.")]
        public FsmString gameObject;

        [Tooltip("Where to send the message.\nSee Unity docs.")]
        public MessageType delivery;

        [Tooltip("Send options.\nSee Unity docs.")]
        public SendMessageOptions options;

        [RequiredField]
        public FsmString functionCall;

        public FsmString jsValue;

        private Fsm instID;

        public override void Reset()
        {
            gameObject      = null;
            delivery        = MessageType.SendMessage;
            options         = SendMessageOptions.DontRequireReceiver;
            functionCall    = "";
            jsValue         = "";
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
            // GameObject.Find matches only active objects, by name or by hierarchy path; a name
            // that matches none gives null, and nothing is sent.
            var obj = ( string.IsNullOrEmpty(gameObject.Value) ? Owner : GameObject.Find( gameObject.Value ) );
            if (obj == null)
            {
                return;
            }

            // With no path there is no argument, so the overloads without a value are used and the
            // method returns before any JSON lookup.
            if( string.IsNullOrEmpty( jsValue.Value ) ) {
                switch( delivery ) {
                    case MessageType.SendMessage:
                        obj.SendMessage(functionCall.Value, options);
                        break;

                    case MessageType.SendMessageUpwards:
                        obj.SendMessageUpwards(functionCall.Value, options);
                        break;

                    case MessageType.BroadcastMessage:
                        obj.BroadcastMessage(functionCall.Value, options);
                        break;
                }
                return;
            }

            object node  = JsonPlaymaker.GetJsonFromKey( jsValue.Value, instID );
            // The lookup is made a second time with the same arguments. If it is still null, no
            // message is sent and, unlike JsSendMessage, no empty node is written.
            if( node == null ) {
                node    = JsonPlaymaker.GetJsonFromKey( jsValue.Value, instID );
                if( node == null )
                    return;
            }

            switch( delivery ) {
                case MessageType.SendMessage:
                    obj.SendMessage(functionCall.Value, node, options);
                    break;

                case MessageType.SendMessageUpwards:
                    obj.SendMessageUpwards(functionCall.Value, node, options);
                    break;

                case MessageType.BroadcastMessage:
                    obj.BroadcastMessage(functionCall.Value, node, options);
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
