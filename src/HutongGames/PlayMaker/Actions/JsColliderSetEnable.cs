/*
 * Enables or disables the Collider on the given GameObject, based on a boolean read through
 * JsonPlaymaker, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("JSColliderSetEnable.")]
	[ActionCategory("FB2")]
	public class JsColliderSetEnable : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject collider;
		
		[RequiredField]
		public FsmString jsValue;
		
		public override void Reset()
		{
			collider = null;
			jsValue = null;
		}

		public override void OnEnter()
		{
			bool boolJs;
			// If the text is not "true" or "false", TryParse fails and leaves boolJs false, so
			// unreadable values disable the collider.
			bool.TryParse(JsonPlaymaker.GetStringFromKey(jsValue.Value, Fsm), out boolJs);
			// When the object has no Collider, nothing changes and the action still finishes.
			if(collider.Value.GetComponent<Collider>() != null)
				collider.Value.GetComponent<Collider>().enabled = boolJs;
			Finish();
		}
	}
}
