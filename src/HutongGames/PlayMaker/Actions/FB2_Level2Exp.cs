/*
 * Reads a level from lvJs and asks Tables.GetExp for the experience that level needs in the table
 * at expTableJs. The result is written to storeJs as a string.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_Level2Exp : FsmStateAction
	{
		[RequiredField]
		public FsmString expTableJs;
		public FsmString lvJs;
		public FsmString storeJs;
	
		public override void Reset()
		{
			expTableJs = "/DB/upgrade/characters";
			lvJs = "/JS/";
			storeJs = "/JS/lv";
		}
		
		public override void OnEnter()
		{
			DMSimpleJSON.JSONClass expTable = JsonPlaymaker.GetJsonFromKey( expTableJs.Value, this.Fsm ).AsObject;
			// The level arrives as a string and DMData.toInt turns it into an int.
			int lv = DMData.toInt( JsonPlaymaker.GetStringFromKey( lvJs.Value, this.Fsm ) );
			int exp = Tables.GetExp( expTable, lv );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeJs.Value, exp.ToString() );
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
