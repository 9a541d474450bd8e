/*
 * Joins a game on a randomly chosen league stage and turns the join result into an event. The
 * action does not finish by itself and waits for a callback.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("WaitRoom")]
	[ActionCategory ("FB2")]
	public class FB2WaitRoom : FsmStateAction
	{			
		public FsmEvent joinSucess;
		public FsmEvent joinFailed;
		public override void Reset()
		{
			joinSucess = null;
			joinFailed = null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			JSONNode node = Tables.rootJson["league"];
			JSONArray array = node["stages"].AsArray;
			
			// Random.Range with int arguments excludes the maximum, so the index runs from 0 to
			// Count - 1.
			int rnd = Random.Range(0, array.Count);
			
			CreateRoom.instance.JoinGame(node["pro"].AsBool, array[rnd].Value, JoinSucess, JoinFailed);
		}
		
		private void JoinSucess()
		{
			Fsm.Event(joinSucess);
		}

		private void JoinFailed()
		{
			Fsm.Event(joinFailed);
		}
	}
}
