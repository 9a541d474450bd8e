/*
 * Turns an experience value into a level with the threshold table at expTableJs. It writes the
 * level to storeJs and the progress through that level, from 0 to 1, to storeRatioInLevelJs.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_Exp2Level : FsmStateAction
	{
		[RequiredField]
		public FsmString expTableJs;
		public FsmString expJs;
		public FsmString storeJs;
		public FsmString storeRatioInLevelJs;
	
		public override void Reset()
		{
			expTableJs = "/DB/upgrade/characters";
			expJs = "/JS/";
			storeJs = "/JS/lv";
			storeRatioInLevelJs = "/JS/ratio";
		}
		
		public override void OnEnter()
		{
			DMSimpleJSON.JSONClass expTable = JsonPlaymaker.GetJsonFromKey( expTableJs.Value, this.Fsm ).AsObject;
			int exp = DMData.toInt( JsonPlaymaker.GetStringFromKey( expJs.Value, this.Fsm ) );
			int lv = Tables.GetLv( expTable, exp );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeJs.Value, lv.ToString() );
			// Thresholds are keyed "0", "1" and so on. For table {"0":100,"1":250}, exp 175 and a
			// level of 1 from Tables.GetLv: minExp is 100, maxExp is 250, and the ratio is 75/150
			// = 0.5.
			int minExp = lv==0?0:expTable[(lv-1).ToString()].AsInt;
			// At the last level, maxExp reuses the lower threshold, so the ratio falls back to 1.
			int maxExp = lv==expTable.Count?expTable[(lv-1).ToString()].AsInt:expTable[lv.ToString()].AsInt;
			float ratio = ( minExp == maxExp ) ? 1f : (float)(exp-minExp)/(float)(maxExp-minExp);
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeRatioInLevelJs.Value, ratio.ToString() );
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
