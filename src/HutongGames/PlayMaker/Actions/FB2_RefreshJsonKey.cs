/*
 * Rebuilds the JSON object at nodeJs so that it holds only the keys named by gameObject's
 * children, in child order. The new object is written back to the same path.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	[ActionCategory("FB2/Game")]
	public class FB2_RefreshJsonKey : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject gameObject;
		[RequiredField]
		public FsmString nodeJs;
		
		public FB2_RefreshJsonKey()
		{
		}
		
		public override void Reset()
		{
			gameObject = null;
			nodeJs = null;
		}
		
		public override void OnEnter()
		{
			JSONClass json = new JSONClass();
			JSONClass src = JsonPlaymaker.GetJsonFromKey( this.nodeJs.Value, this.Fsm ).AsObject;
			foreach( Transform t in gameObject.Value.transform ) {
				// Each child's name picks the value of the same key from the source object.
				json[t.name] = src[t.name];
			}
			JsonPlaymaker.SetJsonFromKey( this.Fsm, this.nodeJs.Value, json );
			Finish();
		}
		
	}
}
