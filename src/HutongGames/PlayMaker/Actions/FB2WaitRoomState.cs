/*
 * While the state is active, registers a callback on DMGooglePlay that sends peerLeft. It also
 * sends the event at once if the peer had already left. OnExit removes the callback.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	[Tooltip("WaitRoom")]
	public class FB2WaitRoomState : FsmStateAction
	{		
		public FsmEvent peerLeft;
		
		public override void Reset()
		{
			peerLeft = null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			DMGooglePlay.instance.leftPeer = PeerLeft;
			if (DMGooglePlay.instance.IsLeftPeer)
				Fsm.Event(peerLeft);
		}

		
		public override void OnExit()
		{
			DMGooglePlay.instance.leftPeer = null;
		}
		
		private void PeerLeft()
		{
			Fsm.Event(peerLeft);
		}
	}
}
