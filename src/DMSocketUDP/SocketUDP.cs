/*
 * Exchanges JSON messages over a UDP socket, with an optional reliable mode delegated to a
 * ReliablePeer. Send only queues a message; SendUpdate later flushes the queue, first letting the
 * peer resend pending reliable requests, and calls the dead callback when nothing has been
 * received within deadCheck milliseconds. RecvUpdate drains the socket, parses each datagram as
 * JSON, routes it by its flag field and passes released messages to the caller's callback. A
 * keepalive packet goes out when no send has happened for longer than aliveSend.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using DMSocket;
using DMSimpleJSON;


namespace DMSocketUDP
{
	public class SocketUDP :DMSocket.Socket
	{
		const int bufferSize = 65535;
		private bool isBlocking = false;

		public IPEndPoint remoteEP = null;
		private bool isDeadCheck = true;
		private int deadCheck = 0;
		private int aliveSend = 0;
		private int sendTime = 0;
		public string address;
		public ReliablePeer	peer;	
		List<stSendUpdate>	sendList = new List<stSendUpdate>();
		byte[] receiveBuffer = new byte[bufferSize];
		public SocketUDP(string id, bool isBlocking , int aliveSend, int deadCheck , deadCallback callback){
			this.deadCheck = deadCheck;
			this.isBlocking = isBlocking;
			this.aliveSend = aliveSend;
			// A deadCheck of zero or less turns timeout detection off.
			this.isDeadCheck = deadCheck > 0;
			deadCall = callback;
			socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			
			socket.Blocking = isBlocking;
			socket.ReceiveBufferSize = bufferSize;
			socket.SendBufferSize = bufferSize;
			peer = new ReliablePeer(id, this, DateTime.Now.Ticks.ToString());
		}
		public void SetDeadCheck(bool isCheck){
			this.isDeadCheck = isCheck;
			if( this.peer != null ){
				// Ticks divided by 10000 gives milliseconds, the unit Reliable_Update compares
				// against; refreshing lastRecv stops a stale timestamp from tripping the check as
				// soon as it is re-enabled.
				this.peer.lastRecv = DateTime.Now.Ticks /10000;
			}
		}
		public void SetAliveSend(int aliveSend){
			this.aliveSend = aliveSend;
		}

		public void Connect(int port, string adress){
			this.address = adress;
			remoteEP = new IPEndPoint(IPAddress.Parse(adress), port);
			// Reconnecting discards queued unsent messages and restarts the keepalive timer.
			this.sendList.Clear();
			this.sendTime = DMTime.time2Time();
		}
		public void SetRemoteEP(int port, string adress){
			this.address = adress;
			remoteEP = new IPEndPoint(IPAddress.Parse(adress), port);
		}
		void SendDirect(JSONNode[] json , IPEndPoint ipe , eFlag flag){
			int length = json.Length;
			for( int i = -1 ; ++i < length ; ){
				byte[] data = Encoding.UTF8.GetBytes(json[i].ToString());
				// A null endpoint falls back to the connected remoteEP.
				socket.SendTo(data, ipe == null ? (EndPoint)remoteEP : (EndPoint)(ipe));
			}
			this.sendTime = DMTime.time2Time();
		}
		
		public override void Send(JSONNode json , IPEndPoint ipe,  eFlag flag){
			// The flag is written into the message itself, because the receiver routes on it in
			// Reliable_RecvPacket.
			json["flag"].AsInt = (int)flag;
			this.sendList.Add(new stSendUpdate(json, ipe));
		}
		public override bool SendUpdate( ){
			if( this.Reliable_Update() == false ){
				deadCall(null);
				return false;
			}
			try{
				int count = this.sendList.Count;
				// The count is captured first and index 0 is always taken, so messages go out in
				// FIFO order; if a send throws, the messages already sent are removed and the rest
				// stay queued.
				for( int i = -1 ; ++i < count ; ){
					this.Reliable_SendPacket(this.sendList[0].json , this.sendList[0].ipe);
					this.sendList.RemoveAt(0);
				}
				this.sendList.Clear();
			}catch(System.Exception e){
				DMLog.ErrorLog("SendUpdate:" + e.Message);
				return false;
			}
			
			//aliveSend
			if( this.aliveSend > 0 && DMTime.time2Time() - this.sendTime > this.aliveSend ){
				JSONNode	json = this.peer.MakePacket("alive", string.Empty);
				json["flag"].AsInt = 0;
				
				byte[] data = Encoding.UTF8.GetBytes(json.ToString());
				this.socket.SendTo(data, (EndPoint)this.remoteEP);
				this.sendTime = DMTime.time2Time();
			}
			return true;
		}
		
		
		public override bool RecvUpdate(object callbackRecvObject , delegateRecv callbackRecvFunc){
			try{
				int receiveLength;
				// Reads until the socket reports no data; on a non-blocking socket an empty queue
				// raises error 10035 (would block), which is treated as a normal finish.
				while( true ){
					EndPoint ep = (EndPoint)(new IPEndPoint(IPAddress.None ,0));
					receiveLength = this.socket.ReceiveFrom(this.receiveBuffer, ref ep);
					if( receiveLength <= 0 ){
						break;
					}
					// Each datagram must be one complete JSON object; a parse failure lands in the
					// generic handler, which logs it and still returns true.
					JSONClass json = JSONNode.Parse(Encoding.UTF8.GetString(this.receiveBuffer, 0, receiveLength)).AsObject;
					JSONNode[] nodes = Reliable_RecvPacket(json , (IPEndPoint)ep);
					int length = nodes == null ? 0: nodes.Length;
					for( int i = -1 ; ++i < length ; ){
						callbackRecvFunc(nodes[i], (IPEndPoint)ep, callbackRecvObject);
					}
				}
				return true;
			} catch(SocketException e) {
				if((int)e.SocketErrorCode != 10035) {
					DMLog.ErrorLog("Recv:" + e.Message);
					return false;
				}
			} catch(Exception e) {
				DMLog.ErrorLog("Recv:" + e.Message);
			}
			return true;
		}
		
		private bool Reliable_Update(){
			long now = DateTime.Now.Ticks / 10000;
			// Reports failure when there is no peer, or when dead checking is on and the last
			// receive is more than deadCheck ms old, e.g. now 5000, lastRecv 1000, deadCheck 3000
			// gives 4000 > 3000.
			if( this.peer == null || (this.isDeadCheck && this.deadCheck > 0 && now - this.peer.lastRecv > this.deadCheck) ){
				return false;
			}
			Reliable_SendRequest(this.peer);
			return true;
		}
		
		void Reliable_SendRequest(ReliablePeer peer){
			JSONNode[] json = peer.GetRequest();
			if( json == null ){
				return;
			}
			this.SendDirect(json, peer.ipe, eFlag.udpReliable);
		}
		
		JSONNode[] Reliable_RecvPacket(JSONNode json , IPEndPoint ipe){
			JSONNode[] ret = null;
			string id = json["id"].Value;
			switch((eFlag)json["flag"].AsInt){
				case eFlag.None:
					// Packets the peer rejects with -1 are dropped.
					if( this.peer.CheckPacket(json) == -1 ){
					} else {
						ret = new JSONNode[]{json};
					}
					break;
				case eFlag.Failed:
					deadCall(json);
					break;
				case eFlag.udpReliable:{
					int id2 = json["index"].AsInt;
					// When the peer accepts a reliable packet, every message it now releases is
					// delivered, and an acknowledgement carrying the packet's id and index is
					// queued for the next SendUpdate.
					if( this.peer.Enqueue(json , ipe) ){
						ret =  this.peer.DequeueList();
						this.Send(this.peer.MakeResponse(id , id2), ipe, eFlag.udpResponse);
					}
					break;
				}
				case eFlag.udpResponse:
					this.peer.Response(json, ipe);
					break;
			}
			return ret;
		}
		
		private void Reliable_SendPacket(JSONNode json , IPEndPoint ipe){
			byte[] data = Encoding.UTF8.GetBytes(json.ToString());
			// Payloads larger than the buffer are silently dropped.
			if( data.Length > bufferSize ){
				return;
			}
			// Reliable messages are registered with the peer and sent through it so they can be
			// resent; all other messages go out once as raw datagrams.
			if( json["flag"].AsInt == (int)eFlag.udpReliable ){
				this.peer.Request(json , ipe);
				this.Reliable_SendRequest(this.peer);
			} else {
				this.socket.SendTo(data, data.Length, SocketFlags.None, ipe == null ? (EndPoint)this.remoteEP : (EndPoint)ipe);
			}
		}
		/// <summary>
		/// One queued outgoing message; a null ipe means the connected remoteEP.
		/// </summary>
		struct stSendUpdate{
			public JSONNode	json;
			public IPEndPoint ipe;
			public stSendUpdate(JSONNode json , IPEndPoint ipe){
				this.json = json;
				this.ipe = ipe;
			}
		}
		struct stRecv{
			public IPEndPoint ipe;
			public JSONNode json;
			public stRecv(IPEndPoint ipe, JSONNode json){
				this.ipe = ipe;
				this.json = json;
			}
		}
	}
}
