/*
 * Finishes at once on entering. skillJs gets a default path in Reset but OnEnter does not read it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	[Tooltip ("Character Stat")]
	public class FB2SkillDiagram : FsmStateAction
	{
		[RequiredField]
		public FsmString skillJs;

		public override void Reset()
		{
			skillJs = "/JS/";
		}
		
		public override void OnEnter()
		{
			Finish();
		}
	}
}
