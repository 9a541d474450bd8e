/*
 * Sums star counts from the map-star JSON, which holds groups that each hold per-stage counts. The
 * total over all groups goes to recordJs. A second total goes to storeJs: it covers every stage
 * before the open position [group, num] read from openJs.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_GetStar : FsmStateAction
	{
		[RequiredField]
		public FsmString mapStarJs;
		public FsmString openJs;
		public FsmString storeJs;
		public FsmString recordJs;
	
		public override void Reset()
		{
			mapStarJs = "/DB/user/mapStar";
			storeJs = "/JS/";
			recordJs = "/JS/";
		}
		
		public override void OnEnter()
		{
			int sum = 0;
			DMSimpleJSON.JSONClass mapJson = JsonPlaymaker.GetJsonFromKey( mapStarJs.Value, this.Fsm ).AsObject;
            // The first pass counts every group, whatever its key.
            foreach( DMSimpleJSON.JSONNode n in mapJson.Childs ) {
				foreach( DMSimpleJSON.JSONNode jsonNode in n.Childs ) {
					sum += jsonNode.AsInt;
				}
			}
			JsonPlaymaker.SetStringFromKey( this.Fsm, recordJs.Value, sum.ToString() );

			DMSimpleJSON.JSONArray openJson = JsonPlaymaker.GetJsonFromKey( openJs.Value, this.Fsm ).AsArray;
			// openJs must name an array of at least two elements: group index, then stage count
			// within that group.
			int group = openJson[0].AsInt;
			int num = openJson[1].AsInt;

			sum = 0;
			int i=-1;
			// Only groups keyed "0" to group are counted, and missing keys are skipped. For open
			// [1,2] the sum is all of group "0" plus stages "0" and "1" of group "1".
			while( ++i <= group ) {
				if( !mapJson.ContainsKey( i.ToString() ) )
					continue;
				DMSimpleJSON.JSONClass starJson = mapJson[i.ToString()].AsObject;
				if( i < group ) {
					foreach( DMSimpleJSON.JSONNode n in starJson.Childs ) {
						sum += n.AsInt;
					}
				} else {
					int c=-1;
					while( ++c < num ) {
						if( !starJson.ContainsKey( c.ToString() ) )
							continue;
						sum += starJson[c.ToString()].AsInt;
					}
				}
			}
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeJs.Value, sum.ToString() );
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
