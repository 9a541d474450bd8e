/*
 * Socket base whose constructors ignore their arguments and whose three virtual members do
 * nothing, with both update methods returning true until overridden.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using DMSimpleJSON;

namespace DMSocket
{
	public class Socket
	{
		protected System.Net.Sockets.Socket socket;

		public delegate void deadCallback(object ar);
		public deadCallback deadCall;

		public enum eFlag
		{ 
			None,
			Failed,
			udpReliable,		// UDP可靠传输
			udpResponse			// 响应包
		};

		/// <summary>
		/// Receivers get the parsed JSON, the sender's endpoint and the object passed to
		/// RecvUpdate.
		/// </summary>
		public delegate void delegateRecv(JSONNode json, IPEndPoint ipe, object ar);

		public Socket() {}
		public Socket(int port, bool isBlocking, int deadCheck, deadCallback callback) {}
		public virtual void Send(JSONNode json, IPEndPoint ipe, eFlag flag) {}
		public virtual bool SendUpdate() { return true; }
		public virtual bool RecvUpdate(System.Object callbackRecvObject, delegateRecv callbackRecvFunc) { return true; }
	}
}
