/*
 * Reads a level from lvJs and fetches its node from the threshold table through Tables.GetExpNode.
 * The node is stored as JSON at storeJs. When there is no node, nullEvent fires instead.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_Level2Node : FsmStateAction
	{
		[RequiredField]
		public FsmString expTableJs;
		public FsmString lvJs;
		public FsmString storeJs;
		public FsmEvent nullEvent;
		
		public override void Reset()
		{
			expTableJs = "/DB/upgrade/characters";
			lvJs = "/JS/";
			storeJs = "/JS/lv";
			nullEvent = null;
		}
		
		public override void OnEnter()
		{
			DMSimpleJSON.JSONClass expTable = JsonPlaymaker.GetJsonFromKey( expTableJs.Value, this.Fsm ).AsObject;
			int lv = DMData.toInt( JsonPlaymaker.GetStringFromKey( lvJs.Value, this.Fsm ) );
			DMSimpleJSON.JSONNode node = Tables.GetExpNode( expTable, lv );
			if( node == null ) {
				// Finish runs on both branches, so the action completes whether nullEvent fired or
				// not.
				this.Fsm.Event( nullEvent );
			} else {
				JsonPlaymaker.SetJsonFromKey( this.Fsm, storeJs.Value, node );
			}
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
