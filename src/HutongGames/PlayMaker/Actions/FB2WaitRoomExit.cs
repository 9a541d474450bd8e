/*
 * Leaves the current room through CreateRoom. It finishes at once if there is no room instance, or
 * if neither finishEvent nor finishWait asks it to wait.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("WaitRoom")]
	[ActionCategory ("FB2")]
	public class FB2WaitRoomExit : FsmStateAction
	{			
		public FsmBool finishWait;
		
		public FsmEvent finishEvent;
		
		public override void Reset()
		{
			finishEvent = null;
			finishWait = false;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			if (CreateRoom.instance == null) {
				Finish();
				return;
			}
			if (finishEvent == null) {
				if (finishWait.Value)
					CreateRoom.instance.ExitGame(LeftRoom);
				else {
					CreateRoom.instance.ExitGame(null);
					Finish();
				}	
			}else {
				CreateRoom.instance.ExitGame(LeftRoom);
			}
		}
		
		/// <summary>
		/// Sends finishEvent and finishes the action only when finishWait is set.
		/// </summary>
		private void LeftRoom()
		{
			Fsm.Event(finishEvent);
			if (finishWait.Value)
				Finish();
		}
	}
}
