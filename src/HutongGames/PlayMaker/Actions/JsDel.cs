/*
 * Removes the node at jsValue through JsonPlaymaker.RemoveFromKey, but only when deleteJs resolves
 * to a true value; Reset sets deleteJs to "true", so by default the removal happens.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsDel : FsmStateAction
	{
		[RequiredField]
		public FsmString jsValue;
		
		public FsmString deleteJs;
		
		public override void Reset()
		{
			jsValue = "/DB/";
			deleteJs = "true";
		}

		public override void OnEnter()
		{
			if (DMData.toBool(JsonPlaymaker.GetStringFromKey(deleteJs.Value, Fsm)))
			{
				JsonPlaymaker.RemoveFromKey(jsValue.Value, Fsm);
			}
			Finish();
		}
	}
}
