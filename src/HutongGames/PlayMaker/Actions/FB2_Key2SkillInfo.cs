/*
 * Takes the key at position index in the skill object at skillKeyJs. It looks that key up with
 * Tables.instance.GetSkill and stores the resulting node at storeJs.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_Key2SkillInfo : FsmStateAction
	{
		[RequiredField]
		public FsmString skillKeyJs;
		public FsmInt index;
		public FsmString storeJs;

		public FB2_Key2SkillInfo ()
		{
		}

		public override void Reset ()
		{
			this.skillKeyJs = "/JS/skill";
			this.index = 0;
			this.storeJs = "/JS/skillInfo";
		}
		
		public override void OnEnter ()
		{
			DMSimpleJSON.JSONClass skillJson = JsonPlaymaker.GetJsonFromKey( skillKeyJs.Value, this.Fsm ).AsObject;
			// An index at or beyond the number of keys leaves storeJs unchanged, and the action
			// still finishes.
			if( index.Value < skillJson.Count ) {
				DMSimpleJSON.JSONNode node = Tables.instance.GetSkill( skillJson.GetKey( index.Value ) );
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
