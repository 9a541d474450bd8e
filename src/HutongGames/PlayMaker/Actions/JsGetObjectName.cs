/*
 * Stores a GameObject's name as text at storeJs and, if bound, in store.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsGetObjectName : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject gameObject;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmString store;
		
		public override void Reset()
		{
			gameObject = null;
			storeJs = "/JS/";
			store = new FsmString {UseVariable = true};
		}
		
		public override void OnEnter()
		{
			// go.name is read directly, so gameObject must hold a non-null object.
			GameObject go = gameObject.Value;
			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, go.name);
			if (!store.IsNone)
			{
				store.Value = go.name;
			}
			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
